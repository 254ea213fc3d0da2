/*
 * Creates a script engine that references mscorlib and System, makes a TemplateGenerator on its
 * global scope the current script object, runs its global code, then pops it.
 */
using System;
using Microsoft.JScript;

public class Launcher {
  public static void Main(String[] args) {
    GlobalScope globalScope = Microsoft.JScript.Vsa.VsaEngine.CreateEngineAndGetGlobalScope(true,
        new String[] {"mscorlib, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089", "System, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089"});
    TemplateGenerator generator = new TemplateGenerator(globalScope);
    globalScope.engine.PushScriptObject(generator);
    generator.GlobalCode();
    globalScope.engine.PopScriptObject();
  }
}
