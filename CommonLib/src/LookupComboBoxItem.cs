namespace CommonLib.Common
{

    public class LookupComboBoxItem
    {
        public int Id { get; set; } = 0;
        public string Name { get; set; }

        /// <summary>
        /// Leaves Id at 0 and Name null until the properties are assigned.
        /// </summary>
        public LookupComboBoxItem() { }

        /// <summary>
        /// Fills both properties in one step.
        /// </summary>
        public LookupComboBoxItem(int id, string name)
        {
            Id = id;
            Name = name;
        }


    }
}
