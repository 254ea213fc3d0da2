// Stand-in for Microsoft.JScript.Vsa.VsaEngine of the .NET Framework: one Jint engine runs all the
// script work of the process, beside the stack of script objects that the program pushes.
using System.Collections.Generic;
using Jint;
using Jint.Native;
using Jint.Native.Object;

namespace Microsoft.JScript.Vsa {
    public class VsaEngine {
        internal static VsaEngine current;
        internal readonly Engine script = new Engine();
        // JavaScript's own operators and member access, called by the operator classes and LateBinding.
        internal readonly ObjectInstance operators;
        private readonly Stack<ScriptObject> scriptObjects = new Stack<ScriptObject>();

        private VsaEngine() {
            operators = script.Evaluate("({ plus: function (a, b) { return a + b; }, minus: function (a, b) { return a - b; },"
                + " compare: function (a, b) { return a < b ? -1 : a > b ? 1 : a <= b ? 0 : NaN; },"
                + " equals: function (a, b) { return a == b; }, get: function (o, k) { return o[k]; },"
                + " set: function (o, k, v) { o[k] = v; }, remove: function (o, k) { return delete o[k]; } })").AsObject();
        }

        /// <summary>Returns the engine of this process, made on the first call.</summary>
        public static VsaEngine CreateEngine() {
            return current ?? (current = new VsaEngine());
        }

        public static GlobalScope CreateEngineAndGetGlobalScope(bool fast, string[] assemblyNames) {
            return new GlobalScope(null, CreateEngine());
        }

        public void PushScriptObject(ScriptObject obj) {
            scriptObjects.Push(obj);
        }

        public ScriptObject PopScriptObject() {
            return scriptObjects.Pop();
        }

        public ScriptObject ScriptObjectStackTop() {
            return scriptObjects.Peek();
        }

        public ObjectConstructor GetOriginalObjectConstructor() {
            return GlobalObject.Object;
        }
    }
}
