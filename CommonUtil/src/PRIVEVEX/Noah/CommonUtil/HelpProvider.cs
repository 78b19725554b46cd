/*
 * Lets any WPF element carry a help topic and answers the Help command for it: a class-wide
 * binding on FrameworkElement enables Help only where a non-default topic is set, and executing it
 * hands that topic to Text.LoadHelpText.
 */
using System.Windows;
using System.Windows.Input;
using Microsoft.Win32;


namespace PRIVEVEX.Noah.CommonUtil
{
    /// <summary>
    /// HelpProvider defines the TopicID attached property and handles the Help command for framework elements.
    /// </summary>
    public static class HelpProvider
    {
        /// <summary>
        /// An element with no topic set reads the default HelpTextID, which CanExecute treats as
        /// having no topic.
        /// </summary>
        public static readonly DependencyProperty TopicIDProperty =
            DependencyProperty.RegisterAttached("TopicID", typeof(HelpTextID), typeof(HelpProvider));

        /// <summary>
        /// Runs when the class is first used, for example on reading TopicIDProperty or calling
        /// SetTopicID.
        /// </summary>
        static HelpProvider()
        {
            CommandManager.RegisterClassCommandBinding(
                typeof(FrameworkElement),
                new CommandBinding(ApplicationCommands.Help, Executed, CanExecute));
        }

        public static void CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            FrameworkElement fe = sender as FrameworkElement;
            if (GetTopicID(fe) != default(HelpTextID))
                e.CanExecute = true;
        }

        public static void Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Text.LoadHelpText(GetTopicID(sender as FrameworkElement));
        }

        public static HelpTextID GetTopicID(DependencyObject obj)
        {
            return (HelpTextID)obj.GetValue(TopicIDProperty);
        }

        public static void SetTopicID(DependencyObject obj, HelpTextID value)
        {
            obj.SetValue(TopicIDProperty, value);
        }
    }
}
