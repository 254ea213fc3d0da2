// Stand-in for Microsoft.JScript.Convert of the .NET Framework. Values keep JScript's forms here:
// undefined is null, null is DBNull.Value, Missing.Value an absent argument, strings, numbers and
// booleans are .NET values, script objects are Jint values, and any other .NET object is reached
// through Jint's object wrapper.
using System;
using Jint;
using Jint.Native;
using Jint.Runtime;
using Jint.Runtime.Interop;
using Microsoft.JScript.Vsa;

namespace Microsoft.JScript {
    public static class Convert {
        internal static JsValue ToJs(object value) {
            if (value == null || value is Missing) return JsValue.Undefined;
            if (value is DBNull) return JsValue.Null;
            if (value is JsValue) return (JsValue)value;
            if (value is ArrayObject) return ((ArrayObject)value).array;
            if (value is GlobalScope) return VsaEngine.current.script.Global;
            return JsValue.FromObject(VsaEngine.current.script, value);
        }

        internal static object FromJs(JsValue value) {
            if (value.IsUndefined()) return null;
            if (value.IsNull()) return DBNull.Value;
            if (value.IsString()) return value.AsString();
            if (value.IsNumber()) return value.AsNumber();
            if (value.IsBoolean()) return value.AsBoolean();
            if (value is ObjectWrapper) return ((ObjectWrapper)value).Target;
            return value;
        }

        public static string ToString(object value, bool explicitOK) {
            return TypeConverter.ToString(ToJs(value));
        }

        public static double ToNumber(object value) {
            return TypeConverter.ToNumber(ToJs(value));
        }

        public static bool ToBoolean(object value, bool explicitConversion) {
            return TypeConverter.ToBoolean(ToJs(value));
        }

        // Values stay in their own form; LateBinding reaches their members.
        public static object ToObject(object value, VsaEngine engine) {
            return value;
        }

        public static object ToObject2(object value, VsaEngine engine) {
            return value;
        }

        public static double CheckIfDoubleIsInteger(double value) {
            if (value != Math.Floor(value)) throw new InvalidCastException("Not an integer: " + value);
            return value;
        }

        /// <summary>Returns a .NET array as it is, and copies a script array into one.</summary>
        public static Array ToNativeArray(object value, RuntimeTypeHandle elementType) {
            if (value is Array) return (Array)value;
            Type type = Type.GetTypeFromHandle(elementType);
            Array result = Array.CreateInstance(type, (int)ToNumber(Operators.Apply("get", value, "length")));
            for (int i = 0; i < result.Length; i++) result.SetValue(System.Convert.ChangeType(Operators.Apply("get", value, i), type), i);
            return result;
        }

    }
}
