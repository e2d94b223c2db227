/*
 * Builds a trace entry for the method that calls LogMethodCall, made of its name, its parameters
 * paired with the values passed in, and its own caller, and hands these to Log; GetTimestamp
 * formats the current UTC time.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

namespace DordeVia.Control
{
    public class TraceUtilities
    {

        static NLog.Logger log = NLog.LogManager.GetLogger("Trace");

        public static void LogMethodCall(params object[] callingMethodParamValues)
        {
            // Frame 1 is the method calling LogMethodCall, and frame 2 is whoever called that
            // method.
            var callingMethod = new StackFrame(1).GetMethod();
            var methodParams = callingMethod.GetParameters();
            var methodCaller = new StackFrame(2).GetMethod();
            var caller = "";

            if (methodCaller != null)
            {
                if (methodCaller.DeclaringType != null)
                {
                    caller = methodCaller.DeclaringType.Name + "." + methodCaller.Name + "()";
                }
                else
                {
                    caller = "<unknown>" + "." + methodCaller.Name + "()";
                }
            }

            // Values are matched by parameter position, so they must be passed in declaration
            // order. For Foo(int a, string b) calling LogMethodCall(5, "x"), the list is "a=5,
            // b=x".
            if (methodParams.Length == callingMethodParamValues.Length)
            {
                var parameterList = new List<string>();
                foreach (var param in methodParams)
                {
                    parameterList.Add(string.Format("{0}={1}", param.Name, callingMethodParamValues[param.Position]));
                }

                Log(callingMethod.Name, string.Join(", ", parameterList), caller);
            }

            else
            {
                Log(callingMethod.Name, "/* Please update to pass in all parameters */", caller);
            }
        }

        static void Log(string methodName, string parameterList, string methodCaller)
        {
            log.Info("{0}({1}) called by {2}", methodName, parameterList, methodCaller);
        }

        public static string GetTimestamp()
        {
            // 24-hour UTC with milliseconds and two trailing spaces, e.g. "14:03:07.125  ".
            return DateTime.UtcNow.ToString("HH:mm:ss.fff") + "  ";
        }
        public static void LogToConsole(string text)
        {
            Console.WriteLine(GetTimestamp() + text);
        }
    }
}
