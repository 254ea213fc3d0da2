// Stand-in for the operator classes of the .NET Framework's Microsoft.JScript runtime: each hands
// its values to JavaScript's own operator in Jint.
using System;
using Jint.Native;
using Microsoft.JScript.Vsa;

namespace Microsoft.JScript {
    public enum JSToken { LessThan, LessThanEqual, GreaterThan, Minus, Equal, NotEqual }

    public enum PostOrPrefix { PostfixIncrement }

    internal static class Operators {
        internal static object Apply(string name, params object[] values) {
            VsaEngine engine = VsaEngine.current;
            return Convert.FromJs(engine.script.Call(engine.operators.Get(name), JsValue.Undefined, Array.ConvertAll(values, Convert.ToJs)));
        }
    }

    public class Plus {
        public object EvaluatePlus(object v1, object v2) {
            return DoOp(v1, v2);
        }

        public static object DoOp(object v1, object v2) {
            return Operators.Apply("plus", v1, v2);
        }
    }

    /// <summary>Subtraction, the one numeric operator (JSToken.Minus) that is asked for.</summary>
    public class NumericBinary {
        public NumericBinary(int operatorTok) {
        }

        public object EvaluateNumericBinary(object v1, object v2) {
            return Operators.Apply("minus", v1, v2);
        }
    }

    /// <summary>
    /// Compares as JavaScript does, whatever the token: below 0 when v1 is less, above 0 when it is
    /// greater, 0 when neither, NaN when the two are unordered. The caller tests the sign.
    /// </summary>
    public class Relational {
        public Relational(int operatorTok) {
        }

        public double EvaluateRelational(object v1, object v2) {
            return (double)Operators.Apply("compare", v1, v2);
        }
    }

    /// <summary>JavaScript's loose equality (==), whatever the token.</summary>
    public class Equality {
        public Equality(int operatorTok) {
        }

        public bool EvaluateEquality(object v1, object v2) {
            return JScriptEquals(v1, v2);
        }

        public static bool JScriptEquals(object v1, object v2) {
            return (bool)Operators.Apply("equals", v1, v2);
        }
    }

    /// <summary>The postfix increment: v keeps its old value as a number, and the new one is returned.</summary>
    public class PostOrPrefixOperator {
        public PostOrPrefixOperator(int operatorTok) {
        }

        public object EvaluatePostOrPrefix(ref object v) {
            double old = Convert.ToNumber(v);
            v = old;
            return old + 1;
        }
    }
}
