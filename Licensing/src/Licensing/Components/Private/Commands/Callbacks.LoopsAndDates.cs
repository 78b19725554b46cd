/*
 * Script command callbacks that first require a license identifier from the client data: most also
 * verify it, while MaybeRecordResult only checks that one exists. One runs a counted loop around a
 * body script, built from an optional list of init, test, next and final items, and exposes the
 * pass number in a variable. One runs a value list as a command or as a script and wraps the call
 * in a paired record push and pop. Two compare the current time with a year-month-day date, and
 * one turns text into bytes and queues it on the identifier with a title and library text. Every
 * callback returns its outcome as a ReturnCode and puts messages or values in the ref result.
 */
using System;
using System.Globalization;
using App.Licensing;
using Eagle._Attributes;
using Eagle._Components.Private;
using Eagle._Components.Public;
using Eagle._Constants;
using Eagle._Containers.Public;
using Eagle._Interfaces.Public;

namespace Licensing.Components.Private.Commands
{
  [ObjectId("263539a1-992b-4cfc-97bc-f05538d10d69")]
  internal static partial class Callbacks
  {
      /// <summary>
      /// Runs the last argument as a loop body. With three arguments, the second is a list of one
      /// to four items, read as: test; test and next; init, test and next; or init, test, next and
      /// final. An empty list adds nothing. Each pass sets iterationCount to the zero-based pass
      /// number, evaluates the test, runs the body and then the next script. Without a test, the
      /// loop ends only on a non-Ok code from the body or next script, or at the iteration limit,
      /// which counts as an error.
      /// </summary>
      public static ReturnCode MaybeIterateUsingExpression(
          Interpreter interpreter,
          IClientData clientData,
          ArgumentList arguments,
          ref Result result
      )
      {
          if (interpreter == null)
          {
              result = "invalid interpreter";
              return ReturnCode.Error;
          }

          if (arguments == null)
          {
              result = "invalid arguments";
              return ReturnCode.Error;
          }

          const string command = "maybeIterateUsingExpression";

          int argumentCount = arguments.Count;

          // Two arguments mean the body alone; three add the modes list in front of the body.
          if ((argumentCount < 2) || (argumentCount > 3))
          {
              result = String.Format(
                  "wrong # args: should be \"{0} ?modes? script\"",
                  command);

              return ReturnCode.Error;
          }

          // The policy's culture later governs how the test expression is evaluated, so a missing
          // or unverified policy stops the command before any script runs.
          LicenseIdentifier policy = ClientContextFactory.GetLicenseIdentifier(clientData);

          if (policy == null)
          {
              result = "policy restriction failed and no policy found";
              return ReturnCode.Error;
          }

          if (LicenseIdentifier.Verify(
                  policy, ref result) != ReturnCode.Ok)
          {
              return ReturnCode.Error;
          }

          string initScript = null;
          string testExpression = null;
          string nextScript = null;
          string finalScript = null;

          if (argumentCount == 3)
          {
              StringList modes = null;

              if (Value.GetStringList(interpreter,
                      arguments[1], 0, Length.Invalid, true,
                      ref modes, ref result) != ReturnCode.Ok)
              {
                  return ReturnCode.Error;
              }

              // Example: a two-item list, such as a test and an increment, sets testExpression and
              // nextScript and leaves init and final null; five or more items fail.
              switch (modes.Count)
              {
                  case 1:
                      {
                          testExpression = modes[0];
                          break;
                      }
                  case 2:
                      {
                          testExpression = modes[0];
                          nextScript = modes[1];
                          break;
                      }
                  case 3:
                      {
                          initScript = modes[0];
                          testExpression = modes[1];
                          nextScript = modes[2];
                          break;
                      }
                  case 4:
                      {
                          initScript = modes[0];
                          testExpression = modes[1];
                          nextScript = modes[2];
                          finalScript = modes[3];
                          break;
                      }
                  default:
                      {
                          result = String.Format(
                              "{0}: wrong # modes, must be {1} to {2}",
                              command, '1', '4');

                          return ReturnCode.Error;
                      }
                  case 0:
                      {
                          break;
                      }
              }

              // Empty items become null, so each later step is skipped by one null check instead
              // of running an empty script.
              if (String.IsNullOrEmpty(initScript))
                  initScript = null;

              if (String.IsNullOrEmpty(testExpression))
                  testExpression = null;

              if (String.IsNullOrEmpty(nextScript))
                  nextScript = null;

              if (String.IsNullOrEmpty(finalScript))
                  finalScript = null;
          }

          ReturnCode localCode = ReturnCode.Ok;
          Result localResult = null;

          // The init script runs once, before the variable is first set. Any code other than Ok,
          // including Break or Continue, is returned as is along with its result.
          if (initScript != null)
          {
              localResult = null;

              localCode = interpreter.EvaluateScript(
                  initScript, ref localResult);

              if (localCode != ReturnCode.Ok)
              {
                  result = localResult;
                  return localCode;
              }
          }

          string varName = "iterationCount";
          // The count is checked after the increment with <=, so a limit of 3 allows passes
          // numbered 0 through 3, four in all, before the loop stops.
          int limit = InternalEngineOps.GetIterationLimit(interpreter);
          int count = 0;
          CultureInfo cultureInfo = policy.CultureInfo;

          string description = String.Format(
              "{0} condition for {1}", "test", command);

          // The body is always the final argument, whether or not modes were given.
          string bodyScript = arguments[argumentCount - 1];

          if (String.IsNullOrEmpty(bodyScript))
              bodyScript = null;

          try
          {
              // Set when a step ends the loop. If the loop instead runs out on the limit, it stays
              // false and the limit error is reported.
              bool halted = false;

              do
              {
                  localResult = null;

                  // The variable is rewritten at the top of every pass, so a body that changes it
                  // does not affect the count held in count.
                  if (interpreter.SetVariableValue(
                          varName, count.ToString(),
                          ref localResult) != ReturnCode.Ok)
                  {
                      CommandError.CheckTraceEvent(
                          interpreter, localResult, String.Format(
                              "{0}: {1} failed to set iteration variable {2}",
                              GlobalState.GetCurrentThreadId(), command,
                              varName));

                      localCode = ReturnCode.Error;
                      halted = true;
                      break;
                  }

                  if (testExpression != null)
                  {
                      bool condition = false;

                      localResult = null;

                      localCode = ExpressionOps.EvaluateBoolean(
                          interpreter, cultureInfo, testExpression,
                          description, ref condition, ref localResult);

                      // A false condition halts with localCode still Ok, which lets the final
                      // script run; an evaluation error halts with that error code.
                      if ((localCode != ReturnCode.Ok) || !condition)
                      {
                          halted = true;
                          break;
                      }
                  }

                  if (bodyScript != null)
                  {
                      localResult = null;

                      localCode = interpreter.EvaluateScript(
                          bodyScript, ref localResult);

                      // Errors are traced with the interpreter's error info before halting, and
                      // the body's error result becomes the command result.
                      if (localCode == ReturnCode.Error)
                      {
                          CommandError.CheckTraceEvent(
                              interpreter, localResult, String.Format(
                                  "{0}: {1} failed on script: {2}",
                                  GlobalState.GetCurrentThreadId(), command,
                                  ScriptOps.GetErrorInfo(interpreter)));

                          halted = true;
                          break;
                      }

                      // Continue moves on to the next script just like Ok. Break, Return or any
                      // other code halts the loop, and Break is later turned into Ok.
                      if ((localCode != ReturnCode.Ok) &&
                          (localCode != ReturnCode.Continue))
                      {
                          halted = true;
                          break;
                      }
                  }

                  if (nextScript != null)
                  {
                      localResult = null;

                      localCode = interpreter.EvaluateScript(
                          nextScript, ref localResult);

                      if (localCode == ReturnCode.Error)
                      {
                          CommandError.CheckTraceEvent(
                              interpreter, localResult, String.Format(
                                  "{0}: {1} failed on next script",
                                  GlobalState.GetCurrentThreadId(), command));

                          halted = true;
                          break;
                      }

                      // Unlike the body, the next script accepts only Ok; even Continue ends the
                      // loop.
                      if (localCode != ReturnCode.Ok)
                      {
                          halted = true;
                          break;
                      }
                  }

                  count++;
              } while ((limit == Limits.Unlimited) || (count <= limit));

              if (!halted)
              {
                  localResult = String.Format(
                      "iteration count is at limit {0}",
                      limit);

                  localCode = ReturnCode.Error;
              }

              // The final script runs only after a halt that leaves the code Ok, which is a false
              // test. A Break, an error or the limit skips it, and the final script's own code and
              // result replace the loop's.
              if ((localCode == ReturnCode.Ok) && (finalScript != null))
              {
                  localResult = null;

                  localCode = interpreter.EvaluateScript(
                      finalScript, ref localResult);

                  if (localCode == ReturnCode.Error)
                  {
                      CommandError.CheckTraceEvent(
                          interpreter, localResult, String.Format(
                              "{0}: {1} failed on final script",
                              GlobalState.GetCurrentThreadId(), command));
                  }
              }

              CommandOps.Update(localCode, ref localResult);

              // Break ends the loop without being an error, so callers see Ok; other codes such as
              // Return pass through unchanged.
              if (localCode == ReturnCode.Break)
                  localCode = ReturnCode.Ok;

              result = localResult;
          }
          finally
          {
              // The iteration variable is removed on every exit, even after an exception. If
              // removal fails the command reports Error, and because result is passed by
              // reference, the unset call's failure message can land there.
              if (interpreter.UnsetVariable(
                      VariableFlags.GlobalNamespaceMask,
                      varName, ref result) != ReturnCode.Ok)
              {
                  localCode = ReturnCode.Error;
              }
          }

          return localCode;
      }

      ///////////////////////////////////////////////////////////////////////

      public static ReturnCode MaybeRecordResult(
          Interpreter interpreter,
          IClientData clientData,
          ArgumentList arguments,
          ref Result result
          )
      {
          // Runs the values after the options argument either as a command or as a single script,
          // chosen by the option flags. The whole call is wrapped in RecordResultOps.Push here and
          // Pop in the outer finally, and the two share token. Arguments are level, message,
          // options, then one or more values; level and message are only handed to Push and Pop.
          // Most returns set code first so that Pop sees the outcome.
          long token = 0;
          RecordResultOps.Push(interpreter, clientData, arguments, ref token);

          // unsafe_ suppresses the Pop. It is true only between an Automatic rewrite and the top
          // of the next pass, so a normal return always pops.
          bool unsafe_ = false;
          ReturnCode? code = null;

          try
          {
              if (interpreter == null)
              {
                  result = "invalid interpreter";
                  code = ReturnCode.Error;
                  return code.Value;
              }

              if (arguments == null)
              {
                  result = "invalid arguments";
                  code = ReturnCode.Error;
                  return code.Value;
              }

              int argumentCount = arguments.Count;

              if (argumentCount < 4)
              {
                  result = String.Format(
                      "wrong # args: should be \"{0} level message" +
                      " options ?value ...?\"", "maybeRecordResult");

                  code = ReturnCode.Error;
                  return code.Value;
              }

              LicenseIdentifier policy = ClientContextFactory.GetLicenseIdentifier(clientData);

              if (policy == null)
              {
                  result = "policy restriction failed and no policy found";
                  return ReturnCode.Error;
              }

              CultureInfo cultureInfo = policy.CultureInfo;
              RecordResultType resultType = RecordResultType.Default;

              // Options are parsed as RecordResultType flags starting from Default; an empty
              // string keeps Default.
              string optionString = arguments[3];

              if (String.IsNullOrEmpty(optionString))
                  optionString = null;

              if (optionString != null)
              {
                  object enumValue = EnumOps.TryParseFlags(
                      interpreter, typeof(RecordResultType),
                      resultType.ToString(), optionString, cultureInfo,
                      true, true, true, ref result);

                  // A result that is not the enum means parsing failed, and the parser was given
                  // result to report into.
                  if (!(enumValue is RecordResultType))
                  {
                      code = ReturnCode.Error;
                      return code.Value;
                  }

                  resultType = (RecordResultType)enumValue;
              }

              // Values start at index 4, and at least one is required.
              ArgumentList listArguments = ListOps.GetOrCopyOrNewList(
                  arguments, 4);

              if ((listArguments == null) ||
                  (listArguments.Count < 1))
              {
                  result = "empty value list";
                  code = ReturnCode.Error;
                  return code.Value;
              }

              // Runs at most twice: the first pass may only rewrite Automatic into Script or
              // Command, and the second pass then returns through one of those branches.
              while (true)
              {
                  unsafe_ = false;

                  ReturnCode localCode = ReturnCode.Error;
                  Result error = "operation not supported";

                  // Command is tested before Script, so if the options set both, the values run as
                  // a command.
                  if (FlagOps.HasFlags(resultType,
                          RecordResultType.Command, true))
                  {
                      try
                      {
                          // The first value names the command, and the full value list, name
                          // included, is passed as its arguments.
                          string name = listArguments[0];
                          IExecute execute = null;

                          error = null;

                          localCode = Engine.GetIExecute(
                              interpreter, null,
                              Engine.GetEngineFlags(interpreter, false),
                              name, listArguments, LookupFlags.Default,
                              ref execute, ref error);

                          if (localCode == ReturnCode.Ok)
                          {
                              error = null;

                              localCode = Engine.Execute(
                                  name, execute, interpreter, clientData,
                                  listArguments, null, null, null, null,
                                  false, ref error);
                          }
                      }
                      finally
                      {
                          // Copying in the finally means code and result reflect this branch even
                          // if lookup or execution throws, before the outer catch replaces them
                          // with the exception.
                          result = error;
                          code = localCode;
                      }

                      return code.Value;
                  }

                  if (FlagOps.HasFlags(resultType,
                          RecordResultType.Script, true))
                  {
                      try
                      {
                          // Script mode takes exactly one value; more than one is an error and the
                          // values are not joined.
                          if (listArguments.Count == 1)
                          {
                              error = null;

                              localCode = interpreter.EvaluateScript(
                                  listArguments[0], ref error);
                          }
                          else
                          {
                              error = "invalid script arguments";
                              localCode = ReturnCode.Error;
                          }
                      }
                      finally
                      {
                          result = error;
                          code = localCode;
                      }

                      return code.Value;
                  }

                  if (!FlagOps.HasFlags(resultType,
                          RecordResultType.Automatic, true))
                  {
                      break;
                  }

                  // Example: Automatic with one value becomes Script, and with three values it
                  // becomes Command. Automatic is then cleared so the next pass cannot rewrite
                  // again.
                  unsafe_ = true;

                  if (listArguments.Count == 1)
                      resultType |= RecordResultType.Script;
                  else
                      resultType |= RecordResultType.Command;

                  resultType &= ~RecordResultType.Automatic;
              }

              // Reached when the flags hold none of Command, Script or Automatic.
              result = String.Format(
                  "unsupported log result type {0}",
                  FormatOps.WrapOrNull(resultType));

              code = ReturnCode.Error;
              return code.Value;
          }
          catch (Exception e)
          {
              result = e;
              code = ReturnCode.Error;
              return code.Value;
          }
          finally
          {
              // Pop gets the final code and result, so the recorded entry matches what the caller
              // receives.
              if (!unsafe_)
              {
                  RecordResultOps.Pop(interpreter, clientData, arguments,
                      code, result, ref token);
              }
          }
      }

      ///////////////////////////////////////////////////////////////////////

      public static ReturnCode NotAfter(
          Interpreter interpreter,
          IClientData clientData,
          ArgumentList arguments,
          ref Result result
          )
      {
          // Succeeds while the current time is not past the given date, and otherwise fails with a
          // message naming that date. The date must be a four-digit year, two-digit month and
          // two-digit day joined by hyphens. It parses to midnight at the start of that day, so
          // the named day fails from just after its first instant.
          DateTime date;

          if (interpreter == null)
          {
              result = "invalid interpreter";
              return ReturnCode.Error;
          }

          if (arguments == null)
          {
              result = "invalid arguments";
              return ReturnCode.Error;
          }

          int argumentCount = arguments.Count;

          if (argumentCount != 2)
          {
              result = String.Format(
                  "wrong # args: should be \"{0} date\"", "notAfter");

              return ReturnCode.Error;
          }

          LicenseIdentifier policy = ClientContextFactory.GetLicenseIdentifier(clientData);

          if (policy == null)
          {
              result = "policy restriction failed and no policy found";
              return ReturnCode.Error;
          }

          if (LicenseIdentifier.Verify(
                  policy, ref result) != ReturnCode.Ok)
          {
              return ReturnCode.Error;
          }

          CultureInfo cultureInfo;

          // The fixed culture from CultureHolder is used while evaluation time holds and local
          // dates are off; otherwise the policy's culture parses the date.
          if (GlobalState.IsEvaluationTime() &&
              !GlobalState.IsLocalDates())
          {
              cultureInfo = CultureHolder.Culture;
          }
          else
          {
              cultureInfo = policy.CultureInfo;
          }

          // AssumeLocal marks the parsed value as local time. Anything other than the exact
          // pattern, such as a trailing time part or a one-digit month, fails here.
          if (!DateTime.TryParseExact(
                  arguments[1], "yyyy-MM-dd",
                  cultureInfo, DateTimeStyles.AssumeLocal, out date))
          {
              result = String.Format(
                  "invalid date: {0}", FormatOps.WrapOrNull(arguments[1]));

              return ReturnCode.Error;
          }

          DateTime dateTime = TimeOps.GetUtcNow();

          // Equal times count as not after, so Compare returning zero passes.
          if (DateTime.Compare(dateTime, date) <= 0)
          {
              return ReturnCode.Ok;
          }
          else
          {
              result = String.Format(
                  "current date is after {0}",
                  FormatOps.DisplayDateTime(date));

              return ReturnCode.Error;
          }
      }

      ///////////////////////////////////////////////////////////////////////

      public static ReturnCode NotBefore(
          Interpreter interpreter,
          IClientData clientData,
          ArgumentList arguments,
          ref Result result
          )
      {
          // Mirrors NotAfter with the comparison reversed: it returns Ok once the current time has
          // reached midnight at the start of the given date, and an error before that. Validation,
          // culture choice and parsing follow the same steps as NotAfter.
          DateTime date;

          if (interpreter == null)
          {
              result = "invalid interpreter";
              return ReturnCode.Error;
          }

          if (arguments == null)
          {
              result = "invalid arguments";
              return ReturnCode.Error;
          }

          int argumentCount = arguments.Count;

          if (argumentCount != 2)
          {
              result = String.Format(
                  "wrong # args: should be \"{0} date\"", "notBefore");

              return ReturnCode.Error;
          }

          LicenseIdentifier policy = ClientContextFactory.GetLicenseIdentifier(clientData);

          if (policy == null)
          {
              result = "policy restriction failed and no policy found";
              return ReturnCode.Error;
          }

          if (LicenseIdentifier.Verify(
                  policy, ref result) != ReturnCode.Ok)
          {
              return ReturnCode.Error;
          }

          CultureInfo cultureInfo;

          if (GlobalState.IsEvaluationTime() &&
              !GlobalState.IsLocalDates())
          {
              cultureInfo = CultureHolder.Culture;
          }
          else
          {
              cultureInfo = policy.CultureInfo;
          }

          if (!DateTime.TryParseExact(
                  arguments[1], "yyyy-MM-dd",
                  cultureInfo, DateTimeStyles.AssumeLocal, out date))
          {
              result = String.Format(
                  "invalid date: {0}", FormatOps.WrapOrNull(arguments[1]));

              return ReturnCode.Error;
          }

          DateTime dateTime = TimeOps.GetUtcNow();

          // Equality passes here too, so at exactly that midnight both NotBefore and NotAfter
          // succeed for the same date.
          if (DateTime.Compare(dateTime, date) >= 0)
          {
              return ReturnCode.Ok;
          }
          else
          {
              result = String.Format(
                  "current date is before {0}",
                  FormatOps.DisplayDateTime(date));

              return ReturnCode.Error;
          }
      }

      ///////////////////////////////////////////////////////////////////////

      public static ReturnCode QueueScript(
          Interpreter interpreter,
          IClientData clientData,
          ArgumentList arguments,
          ref Result result
      )
      {
          // Converts the text argument to bytes, pairs it with a title and library text, and hands
          // all three to the verified policy's QueueScript, whose return value becomes the result.
          // Expects text, a title and an optional library text.
          if (interpreter == null)
          {
              result = "invalid interpreter";
              return ReturnCode.Error;
          }

          if (arguments == null)
          {
              result = "invalid arguments";
              return ReturnCode.Error;
          }

          int argumentCount = arguments.Count;

          if (argumentCount < 3 || argumentCount > 4)
          {
              result = String.Format(
                  "wrong # args: should be " +
                  "\"{0} text title ?libraryText?\"", "queueScript");

              return ReturnCode.Error;
          }

          LicenseIdentifier policy = ClientContextFactory.GetLicenseIdentifier(clientData);

          if (policy == null)
          {
              result = "policy restriction failed and no policy found";
              return ReturnCode.Error;
          }

          if (LicenseIdentifier.Verify(
                  policy, ref result) != ReturnCode.Ok)
          {
              return ReturnCode.Error;
          }

          byte[] bytes = null;

          // TryGetExecutableEncoding either fills bytes or reports into result; on failure nothing
          // is queued.
          if (!PolicyOps.TryGetExecutableEncoding(
                  arguments[1], true, ref bytes, ref result))
          {
              return ReturnCode.Error;
          }

          string title = arguments[2];

          // An empty title becomes null and is passed that way to both DebugBytes and QueueScript.
          if (String.IsNullOrEmpty(title))
              title = null;

          string libraryText = null;

          if (argumentCount == 4)
          {
              libraryText = arguments[3];

              if (String.IsNullOrEmpty(libraryText))
                  libraryText = null;
          }

          // When library text is missing or empty, DebugBytes builds it from the title and bytes.
          // A null from DebugBytes is treated as failure, and it is given result for its message.
          if (libraryText == null)
          {
              libraryText = TraceOps.DebugBytes(
                  title, bytes, ref result);

              if (libraryText == null)
                  return ReturnCode.Error;
          }

          // Once queued, the command returns Ok with whatever QueueScript returned; no code from
          // QueueScript is checked.
          result = policy.QueueScript(
              title, bytes, libraryText);

          return ReturnCode.Ok;
      }
  }
}
