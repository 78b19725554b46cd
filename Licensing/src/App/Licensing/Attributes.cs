/*
 * Declares an attribute that discards its string argument, and a script command whose CanExecute
 * hands off to a single check. The constructor merges flag values into the command. CanExecute
 * passes the command's data and integers from BasicResourceStore to AppDomainResolver.dhz. On
 * ReturnCode.Ok it returns one stored code; on any other outcome it copies the error into result,
 * traces it and returns another stored code.
 */
using System;
using Eagle._Attributes;
using Eagle._Components.Public;
using Eagle._Interfaces.Public;
using Licensing.Components.Public;
using Licensing.Interfaces.Public;

namespace App.Licensing
{
  ///////////////////////////////////////////////////////////////////////////

  internal class AssemblyInfoAttribute : Attribute
  {
    /// <summary>
    /// The argument is accepted and dropped, and no field keeps it.
    /// </summary>
    public AssemblyInfoAttribute(
        string value /* in */
        )
    {
    }
  }

  ///////////////////////////////////////////////////////////////////////////

  [ObjectGroup("default")]
  [CommandFlags(CommandFlags.Safe)]
  [ObjectId("2db7f7ef-5d9f-4261-934d-3478e0805503")]
  internal class LicenseCommand : Eagle._Commands.Default, ILicenseCommand, ILicenseCommandData, ILicenseFlagsData
  {
    #region Private Data
    private string features;
    private string restrictions;
    #endregion

    ///////////////////////////////////////////////////////////////////////

    #region Public Constructors
    public LicenseCommand(
        ICommandData commandData /* in */
        )
        : base(commandData)
    {
        // Stores the bitwise OR of three values: the ZenithNinth.GetFlags result and two
        // GetCommandFlags results, one for the base type of this object and one for this instance.
        InstanceHolder363.SetFlags(this, ZenithNinth.GetFlags(this) | (EmberThird.GetCommandFlags(IndexSecond.GetBaseType(InstanceHolder418.GetObjectType(this))) | YokeFourth.GetCommandFlags(this)));
        // Features and Restrictions both start from StringHolder.Text, and no code here reassigns
        // them.
        features = StringHolder.Text;
        restrictions = StringHolder.Text;
    }
    #endregion

    ///////////////////////////////////////////////////////////////////////

    #region Public Methods
    public virtual string Features
    {
        get { return features; }
    }

    ///////////////////////////////////////////////////////////////////////

    public virtual string Restrictions
    {
        get { return restrictions; }
    }

    ///////////////////////////////////////////////////////////////////////

    public virtual ReturnCode CanExecute(
        Interpreter interpreter,   /* in */
        ref Result result          /* out */
        )
    {
        // error is passed by ref so the check can replace it; result itself is written only on the
        // failure branch.
        Result error = ResultHolder.Result;

        if (AppDomainResolver.dhz(
                AppDomainResolver.lsb((IPluginData)InstanceHolder242.isw(this)),
                (FlagType)BasicResourceStore.GetInt32(0), InstanceHolder009.GetValue(),
                VersionComparer.kks(this), FontMetrics.ktu(this),
                BasicResourceStore.GetInt32(4) != 0, BasicResourceStore.GetInt32(8) != 0,
                BasicResourceStore.GetInt32(12) != 0, ref error) == ReturnCode.Ok)
        {
            return (ReturnCode)BasicResourceStore.GetInt32(16);
        }
        else
        {
            result = error;
            int traceResult = TraceRunner.Trace(
                interpreter, (IPluginData)InstanceHolder242.isw(
                this), result);

            return (ReturnCode)BasicResourceStore.GetInt32(20);
        }
    }
    #endregion
  }
}
