// Stand-in for the global objects and built-in functions of the .NET Framework's Microsoft.JScript
// runtime that jst calls, over Jint.
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using Jint;
using Jint.Native;
using Jint.Runtime;
using Microsoft.JScript.Vsa;

namespace Microsoft.JScript {
    public static class GlobalObject {
        public static ObjectConstructor Object {
            get { return new ObjectConstructor(); }
        }

        public static ArrayConstructor Array {
            get { return new ArrayConstructor(); }
        }

        public static StringConstructor String {
            get { return new StringConstructor(); }
        }

        public static ActiveXObjectConstructor ActiveXObject {
            get { return new ActiveXObjectConstructor(); }
        }

        internal static object Construct(string name, object[] args) {
            return LateBinding.CallValue(null, Convert.FromJs(VsaEngine.current.script.GetValue(name)), args, true, false, VsaEngine.current);
        }
    }

    public class ObjectConstructor {
        public object ConstructObject() {
            return CreateInstance();
        }

        public object CreateInstance(params object[] args) {
            return GlobalObject.Construct("Object", args);
        }
    }

    public class ArrayConstructor {
        public ArrayObject CreateInstance(params object[] args) {
            return new ArrayObject((JsArray)GlobalObject.Construct("Array", args));
        }
    }

    public class StringConstructor {
        public string Invoke(object value) {
            return Convert.ToString(value, true);
        }
    }

    /// <summary>
    /// There is no COM here: a class of a loaded assembly whose ProgId attribute is the name given
    /// stands in for the COM object.
    /// </summary>
    public class ActiveXObjectConstructor {
        public object CreateInstance(params object[] args) {
            string progId = Convert.ToString(args[0], true);
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies()) {
                foreach (Type type in assembly.GetTypes()) {
                    ProgIdAttribute attribute = (ProgIdAttribute)Attribute.GetCustomAttribute(type, typeof(ProgIdAttribute));
                    if (attribute != null && string.Equals(attribute.Value, progId, StringComparison.OrdinalIgnoreCase)) return Activator.CreateInstance(type);
                }
            }
            throw new COMException("Automation server can't create object: " + progId);
        }
    }

    public static class StringPrototype {
        public static string substring(object thisob, double start, object end) {
            LateBinding substring = new LateBinding("substring") { obj = Convert.ToString(thisob, true) };
            return (string)substring.Call(new object[] { start, end }, false, false, VsaEngine.current);
        }

        public static ArrayObject split(object thisob, VsaEngine engine, object separator, object limit) {
            LateBinding split = new LateBinding("split") { obj = Convert.ToString(thisob, true) };
            return new ArrayObject((JsArray)split.Call(new object[] { separator, limit }, false, false, engine));
        }
    }

    public static class NumberPrototype {
        public static string toString(object thisob, object radix) {
            LateBinding toString = new LateBinding("toString") { obj = Convert.ToNumber(thisob) };
            return (string)toString.Call(new object[] { radix }, false, false, VsaEngine.current);
        }
    }

    public static class Eval {
        /// <summary>Runs source in the engine and returns the value of its last statement.</summary>
        public static object JScriptEvaluate(object source, object unsafeOption, VsaEngine engine) {
            // unsafeOption is ignored here and the source runs in the Jint engine's global scope.
            // JScript .NET's eval runs code in a restricted security context unless it is given
            // "unsafe", and it also sees the calling function's local variables.
            return Convert.FromJs(engine.script.Evaluate(Convert.ToString(source, true)));
        }
    }

    public static class Try {
        /// <summary>
        /// The value that a catch block sees: the object that a script threw, else an Error whose
        /// message is the thrown value or the .NET exception's Message.
        /// </summary>
        public static object JScriptExceptionValue(object e, VsaEngine engine) {
            while (e is TargetInvocationException) e = ((Exception)e).InnerException;
            JavaScriptException thrown = e as JavaScriptException;
            if (thrown != null && thrown.Error.IsObject()) return thrown.Error;
            string message = thrown != null ? Convert.ToString(Convert.FromJs(thrown.Error), true) : ((Exception)e).Message;
            return GlobalObject.Construct("Error", new object[] { message });
        }
    }

    public static class Throw {
        public static Exception JScriptThrow(object value) {
            return new JavaScriptException(Convert.ToJs(value));
        }
    }

    public static class ScriptStream {
        public static void WriteLine(string str) {
            Console.WriteLine(str);
        }
    }
}
