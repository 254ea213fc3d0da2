// Stand-in for Microsoft.JScript.LateBinding of the .NET Framework: reads, sets and calls members
// by name on any value through Jint.
using System;
using Jint.Native;
using Microsoft.JScript.Vsa;

namespace Microsoft.JScript {
    public class LateBinding {
        public object obj;
        private readonly string name;

        public LateBinding(string name) {
            this.name = name;
        }

        /// <summary>Calls the member on obj, with obj as this.</summary>
        public object Call(object[] arguments, bool construct, bool brackets, VsaEngine engine) {
            return CallValue(obj, GetNonMissingValue(), arguments, construct, brackets, engine);
        }

        public object GetNonMissingValue() {
            return Operators.Apply("get", obj, name);
        }

        public void SetValue(object value) {
            Operators.Apply("set", obj, name, value);
        }

        public static void SetIndexedPropertyValueStatic(object obj, object[] arguments, object value) {
            Operators.Apply("set", obj, arguments[0], value);
        }

        public static bool DeleteMember(object obj, string name) {
            return (bool)Operators.Apply("remove", obj, name);
        }

        /// <summary>
        /// With brackets, reads val[arguments[0]]; with construct, news val (a .NET type too);
        /// else calls val with thisob as this.
        /// </summary>
        public static object CallValue(object thisob, object val, object[] arguments, bool construct, bool brackets, VsaEngine engine) {
            if (brackets) return Operators.Apply("get", val, arguments[0]);
            if (construct && val is Type) return Activator.CreateInstance((Type)val, arguments);
            JsValue[] values = Array.ConvertAll(arguments, Convert.ToJs);
            if (construct) return Convert.FromJs(VsaEngine.current.script.Construct(Convert.ToJs(val), values));
            return Convert.FromJs(VsaEngine.current.script.Call(Convert.ToJs(val), Convert.ToJs(thisob), values));
        }
    }
}
