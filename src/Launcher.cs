using System;
using Microsoft.JScript;

public class Launcher {
  public static void Main(String[] args) {
    GlobalScope s = Microsoft.JScript.Vsa.VsaEngine.CreateEngineAndGetGlobalScope(true,
        new String[] {"mscorlib, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089", "System, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089"});
    TemplateGenerator k = new TemplateGenerator(s);
    // The generator is pushed as the top script object for the duration of the call and popped
    // afterwards.
    s.engine.PushScriptObject((ScriptObject)k);
    k.aw();
    s.engine.PopScriptObject();
  }
}
