namespace App.Licensing
{
  using System.Collections.Generic;
  using System.IO;
  using System.Text;
  using Eagle._Components.Public;
  using Eagle._Containers.Public;
  using Eagle._Interfaces.Public;
  using global::Licensing.Components.Private;
  using global::Licensing.Components.Public.Delegates;
  
  /// <summary>
  /// Typed empty values, like the holders in LicensingSdk.cs: nothing assigns them, so each reads
  /// null.
  /// </summary>
  internal sealed class StringHolder {
    /// <summary>
    /// The fields are static and not readonly, so an assignment anywhere would change what every
    /// reader gets.
    /// </summary>
    internal static string Text = default(string);
  }
  
  internal sealed class ResultHolder {
    internal static Result Result = default(Result);
  }
  
  internal sealed class ByteArrayHolder {
    internal static byte[] Bytes = default(byte[]);
  }
  
  internal sealed class EncodingHolder {
    internal static Encoding Encoding = default(Encoding);
  }
  
  internal sealed class StreamHolder {
    internal static Stream Stream = default(Stream);
  }
  
  internal sealed class RecordHolder {
    internal static IKeyFile Record = default(IKeyFile);
  }
  
  /// <summary>
  /// CloseStackFrame stores this in place of the closed frame, so GetGlobalCallFrame then returns
  /// it.
  /// </summary>
  internal sealed class CallFrameHolder {
    internal static ICallFrame CallFrame = default(ICallFrame);
  }
  
  internal sealed class LongListHolder {
    internal static LongList Values = default(LongList);
  }
  
  /// <summary>
  /// TakeScripts stores this in place of the taken queue; QueueScript then starts a new list, so a
  /// taken list is never added to again.
  /// </summary>
  internal sealed class TripletListHolder {
    internal static List<AnyTriplet<string, byte[], string>> Triplets = default(List<AnyTriplet<string, byte[], string>>);
  }
  
  internal sealed class WaitHandleHolder {
    internal static SharedEventWaitHandle WaitHandle = default(SharedEventWaitHandle);
  }
  
  internal sealed class RenewCallbackHolder {
    internal static RenewCallback RenewCallback = default(RenewCallback);
  }
  
  internal sealed class PluginDataHolder {
    internal static IPluginData PluginData = default(IPluginData);
  }
}
