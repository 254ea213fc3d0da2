// Stand-in for the scopes and values of the .NET Framework's Microsoft.JScript runtime, over Jint.
using System;
using System.Reflection;
using Jint;
using Jint.Native;
using Jint.Runtime.Interop;
using Microsoft.JScript.Vsa;

namespace Microsoft.JScript {
    [Flags]
    public enum JSFunctionAttributeEnum { HasThisObject = 1, HasStackFrame = 2, HasEngine = 4 }

    [AttributeUsage(AttributeTargets.Method)]
    public class JSFunctionAttribute : Attribute {
        internal readonly JSFunctionAttributeEnum flags;

        public JSFunctionAttribute(JSFunctionAttributeEnum flags) {
            this.flags = flags;
        }
    }

    public interface IActivationObject {
        object GetDefaultThisObject();
        GlobalScope GetGlobalScope();
    }

    public abstract class ScriptObject {
        public VsaEngine engine;
        protected readonly ScriptObject parent;

        protected ScriptObject(ScriptObject parent, VsaEngine engine) {
            this.parent = parent;
            this.engine = engine;
        }
    }

    /// <summary>
    /// The global scope of a script. Each public static method of its class that carries
    /// [JSFunction] becomes a global function of the script, given this and the engine as the
    /// attribute's flags say, then the script's arguments.
    /// </summary>
    public class GlobalScope : ScriptObject, IActivationObject {
        public GlobalScope(GlobalScope parent, VsaEngine engine) : base(parent, engine) {
            foreach (MethodInfo method in GetType().GetMethods(BindingFlags.Public | BindingFlags.Static)) {
                JSFunctionAttribute attribute = (JSFunctionAttribute)Attribute.GetCustomAttribute(method, typeof(JSFunctionAttribute));
                if (attribute != null) {
                    engine.script.SetValue(method.Name, new ClrFunction(engine.script, method.Name, (thisObject, arguments) => {
                        object[] values = new object[method.GetParameters().Length];
                        int next = 0;
                        if ((attribute.flags & JSFunctionAttributeEnum.HasThisObject) != 0) values[next++] = Convert.FromJs(thisObject);
                        if ((attribute.flags & JSFunctionAttributeEnum.HasEngine) != 0) values[next++] = engine;
                        for (int i = 0; next < values.Length; i++) values[next++] = i < arguments.Length ? Convert.FromJs(arguments[i]) : null;
                        return Convert.ToJs(method.Invoke(null, values));
                    }));
                }
            }
        }

        public object GetDefaultThisObject() {
            return this;
        }

        public GlobalScope GetGlobalScope() {
            return this;
        }
    }

    /// <summary>The local variables of a running function, each in its slot of localVars.</summary>
    public class StackFrame : ScriptObject, IActivationObject {
        public object[] localVars;

        public StackFrame(ScriptObject parent, object[] localVars) : base(parent, parent.engine) {
            this.localVars = localVars;
        }

        public object GetDefaultThisObject() {
            return ((IActivationObject)parent).GetDefaultThisObject();
        }

        public GlobalScope GetGlobalScope() {
            return ((IActivationObject)parent).GetGlobalScope();
        }
    }

    /// <summary>A script array, held as a Jint array.</summary>
    public class ArrayObject {
        internal readonly JsArray array;

        internal ArrayObject(JsArray array) {
            this.array = array;
        }

        public object length {
            get { return Convert.FromJs(array.Get("length")); }
        }

        public object this[double index] {
            get { return Convert.FromJs(array.Get(Convert.ToJs(index))); }
        }
    }

    /// <summary>The value of an argument that was not given.</summary>
    public sealed class Missing {
        public static readonly Missing Value = new Missing();

        private Missing() {
        }
    }

    public static class Globals {
        public static ArrayObject ConstructArrayLiteral(object[] elements) {
            return new ArrayObject(new JsArray(VsaEngine.current.script, Array.ConvertAll(elements, Convert.ToJs)));
        }
    }
}
