/*
 * Sets up the shared state of a template runtime and supplies the helper functions its templates
 * call. GlobalCode must run first. It fills the static fields with the month and day name tables,
 * sets _includeCount to 0 and MAX_INCLUDE_COUNT to 100, builds TrimPath from an embedded script
 * and stores the XmlParser type, then calls Run inside a pushed stack frame. formatDate turns a
 * date into a table of pattern tokens and substitutes them into a format string, using LZ for the
 * two-digit fields. left, right, repeat and space underlie lpad and rpad, and the baseName
 * functions derive text from an object's Name property.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using Microsoft.JScript;
using Microsoft.JScript.Vsa;
using Convert = Microsoft.JScript.Convert;

public partial class TemplateGenerator : GlobalScope {

    /// <summary>
    /// These fields are static, so every instance shares them, and they hold nothing until
    /// GlobalCode has run.
    /// </summary>
    public static Object MONTH_NAMES, DAY_NAMES, _includeCount, MAX_INCLUDE_COUNT, TrimPath, XmlParserFactory;

    public TemplateGenerator(GlobalScope parent) : base(parent, parent.engine) {
    }

    /// <summary>
    /// The global code: sets the global variables, then calls Run in a stack frame that holds one
    /// slot for each field of RunState.
    /// </summary>
    public void GlobalCode() {
        // Full month names sit at indices 0 to 11 and three-letter names at 12 to 23. formatDate
        // relies on this layout when it indexes with month - 1 and month + 11.
        MONTH_NAMES = Globals.ConstructArrayLiteral(new Object[]{"January", "February", "March", "April", "May", "June", "July", "August", "September", "October", "November", "December",
            "Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec"});
        // Full day names sit at indices 0 to 6 and short names at 7 to 13, in the same
        // Sunday-first order as getDay.
        DAY_NAMES = Globals.ConstructArrayLiteral(new Object[]{"Sunday", "Monday", "Tuesday", "Wednesday", "Thursday", "Friday", "Saturday",
            "Sun", "Mon", "Tue", "Wed", "Thu", "Fri", "Sat"});
        _includeCount = 0;
        MAX_INCLUDE_COUNT = 100;
        // TrimPath is npm's trimpath-template, embedded in this program. It is a CommonJS file, so it
        // is given the module and require that it expects.
        StreamReader reader = new StreamReader(typeof(TemplateGenerator).Assembly.GetManifestResourceStream("trimpath-template.js"));
        // The wrapper passes a module whose exports start empty, so the script's result is
        // whatever it assigns to module.exports.TrimPath. Any require call inside the script gets
        // back an empty object.
        TrimPath = Eval.JScriptEvaluate("(function (module, require) {\n" + reader.ReadToEnd() + "\nreturn module.exports.TrimPath;\n})({ exports: {} }, function () { return {}; })", null, engine);
        reader.Close();
        // new XmlParserFactory() makes a fresh XmlParser.
        XmlParserFactory = typeof(XmlParser);
        // Popping the frame after Run returns the engine's scope stack to the state it had before
        // the push.
        engine.PushScriptObject(new StackFrame(this, new Object[22]));
        Run(this, engine);
        engine.PopScriptObject();
    }

    /// <summary>
    /// Puts "0" before a number from 0 to 9, for the two-digit fields of formatDate. Any other value
    /// comes back as it is.
    /// </summary>
    [JSFunctionAttribute(JSFunctionAttributeEnum.HasThisObject | JSFunctionAttributeEnum.HasEngine)]
    public static Object LZ(Object @this, Microsoft.JScript.Vsa.VsaEngine engine, Object x) {
        // The comparisons follow JScript rules, so a numeric string such as "5" compares as a
        // number. For example, 7 gives "07", "5" gives "05" and 3.5 gives "03.5", while 12 and -1
        // come back unchanged as numbers.
        Relational lessThan = new Relational((int)JSToken.LessThan);
        Relational greaterThan = new Relational((int)JSToken.GreaterThan);
        if (lessThan.EvaluateRelational(x, (Object)0) < 0 || greaterThan.EvaluateRelational(x, (Object)9) > 0) return x; else return new Plus().EvaluatePlus("0", x);
    }

    /// <summary>
    /// Fills a token table from the date, then cuts the format into runs of one repeated character
    /// and looks each run up in the table. A run found there is replaced by its value, and any
    /// other run, such as "-" or "yyy", is copied literally. For example, "yyyy-MM-dd" on 5 March
    /// 2024 splits into yyyy, -, MM, -, dd and gives "2024-03-05".
    /// </summary>
    [JSFunctionAttribute(JSFunctionAttributeEnum.HasThisObject | JSFunctionAttributeEnum.HasEngine)]
    public static Object formatDate(Object @this, Microsoft.JScript.Vsa.VsaEngine engine, Object date, Object format) {
        Object result;
        double position;
        Object currentChar, token, year, month, day, weekDay, hours, minutes, seconds, values;
        // The format is coerced to a string, so a number passed as the format is scanned digit by
        // digit.
        format = Convert.ToString(format, true) + "";
        result = "";
        position = 0;
        currentChar = "";
        token = "";

        LateBinding getYear = new LateBinding("getYear");
        getYear.obj = Convert.ToObject(date, engine);
        year = Convert.ToString(getYear.Call(new Object[0], false, false, engine), true) + "";
        LateBinding getMonth = new LateBinding("getMonth");
        getMonth.obj = Convert.ToObject(date, engine);
        // getMonth counts from 0, so month is stored 1-based: March becomes 3.
        month = new Plus().EvaluatePlus(getMonth.Call(new Object[0], false, false, engine), (Object)1);
        LateBinding getDate = new LateBinding("getDate");
        getDate.obj = Convert.ToObject(date, engine);
        day = getDate.Call(new Object[0], false, false, engine);
        LateBinding getDay = new LateBinding("getDay");
        getDay.obj = Convert.ToObject(date, engine);
        weekDay = getDay.Call(new Object[0], false, false, engine);
        LateBinding getHours = new LateBinding("getHours");
        getHours.obj = Convert.ToObject(date, engine);
        hours = getHours.Call(new Object[0], false, false, engine);
        LateBinding getMinutes = new LateBinding("getMinutes");
        getMinutes.obj = Convert.ToObject(date, engine);
        minutes = getMinutes.Call(new Object[0], false, false, engine);
        LateBinding getSeconds = new LateBinding("getSeconds");
        getSeconds.obj = Convert.ToObject(date, engine);
        seconds = getSeconds.Call(new Object[0], false, false, engine);
        values = GlobalObject.Object.CreateInstance(new Object[0]);
        // This this-object comes from the engine's current scope and is passed to LZ and to every
        // indexed lookup below.
        Object thisObject = ((IActivationObject)engine.ScriptObjectStackTop()).GetDefaultThisObject();

        LateBinding yearLength = new LateBinding("length");
        yearLength.obj = Convert.ToObject(year, engine);
        // A getYear result shorter than four characters is treated as an offset from 1900. "99"
        // becomes "1999" and "124" becomes "2024", and the result is turned back into a string.
        if (new Relational((int)JSToken.LessThan).EvaluateRelational(yearLength.GetNonMissingValue(), (Object)4) < 0) year = "" + Convert.ToString(new Plus().EvaluatePlus(new NumericBinary((int)JSToken.Minus).EvaluateNumericBinary(year, (Object)0), (Object)1900), true);
        LateBinding.SetIndexedPropertyValueStatic(values, new Object[]{"y"}, "" + Convert.ToString(year, true));
        LateBinding.SetIndexedPropertyValueStatic(values, new Object[]{"yyyy"}, year);
        LateBinding substring = new LateBinding("substring");
        substring.obj = Convert.ToObject(year, engine);
        // yy keeps the characters at indices 2 and 3, so "2024" gives "24".
        LateBinding.SetIndexedPropertyValueStatic(values, new Object[]{"yy"}, substring.Call(new Object[]{(Object)2, (Object)4}, false, false, engine));
        LateBinding.SetIndexedPropertyValueStatic(values, new Object[]{"M"}, month);
        LateBinding.SetIndexedPropertyValueStatic(values, new Object[]{"MM"}, LZ(thisObject, engine, month));
        // For March, MMM reads index 2 ("March") and NNN reads index 14 ("Mar"), so MMM gives the
        // full name and NNN the short one.
        LateBinding.SetIndexedPropertyValueStatic(values, new Object[]{"MMM"}, LateBinding.CallValue(thisObject, MONTH_NAMES, new Object[]{new NumericBinary((int)JSToken.Minus).EvaluateNumericBinary(month, (Object)1)}, false, true, engine));
        LateBinding.SetIndexedPropertyValueStatic(values, new Object[]{"NNN"}, LateBinding.CallValue(thisObject, MONTH_NAMES, new Object[]{new Plus().EvaluatePlus(month, (Object)11)}, false, true, engine));
        LateBinding.SetIndexedPropertyValueStatic(values, new Object[]{"d"}, day);
        LateBinding.SetIndexedPropertyValueStatic(values, new Object[]{"dd"}, LZ(thisObject, engine, day));
        // E gets the short name and EE the full one. For a weekDay of 1, E is "Mon" and EE is
        // "Monday".
        LateBinding.SetIndexedPropertyValueStatic(values, new Object[]{"E"}, LateBinding.CallValue(thisObject, DAY_NAMES, new Object[]{new Plus().EvaluatePlus(weekDay, (Object)7)}, false, true, engine));
        LateBinding.SetIndexedPropertyValueStatic(values, new Object[]{"EE"}, LateBinding.CallValue(thisObject, DAY_NAMES, new Object[]{weekDay}, false, true, engine));
        LateBinding.SetIndexedPropertyValueStatic(values, new Object[]{"H"}, hours);
        LateBinding.SetIndexedPropertyValueStatic(values, new Object[]{"HH"}, LZ(thisObject, engine, hours));
        // This gives the 12-hour clock: 0 becomes 12, 13 to 23 become 1 to 11, and 1 to 12 stay as
        // they are, so 15 gives 3.
        if (new Equality((int)JSToken.Equal).EvaluateEquality(hours, (Object)0)) LateBinding.SetIndexedPropertyValueStatic(values, new Object[]{"h"}, (Object)12); else if (new Relational((int)JSToken.GreaterThan).EvaluateRelational(hours, (Object)12) > 0) LateBinding.SetIndexedPropertyValueStatic(values, new Object[]{"h"}, new NumericBinary((int)JSToken.Minus).EvaluateNumericBinary(hours, (Object)12)); else LateBinding.SetIndexedPropertyValueStatic(values, new Object[]{"h"}, hours);
        // hh reads h back from the table, so h must be set before this line.
        LateBinding.SetIndexedPropertyValueStatic(values, new Object[]{"hh"}, LZ(thisObject, engine, LateBinding.CallValue(thisObject, values, new Object[]{"h"}, false, true, engine)));
        // K runs from 0 to 11: 12 becomes 0 and 23 becomes 11. On the next line, k is simply hours
        // + 1, so 0 gives 1 and 23 gives 24.
        if (new Relational((int)JSToken.GreaterThan).EvaluateRelational(hours, (Object)11) > 0) LateBinding.SetIndexedPropertyValueStatic(values, new Object[]{"K"}, new NumericBinary((int)JSToken.Minus).EvaluateNumericBinary(hours, (Object)12)); else LateBinding.SetIndexedPropertyValueStatic(values, new Object[]{"K"}, hours);
        LateBinding.SetIndexedPropertyValueStatic(values, new Object[]{"k"}, new Plus().EvaluatePlus(hours, (Object)1));
        // KK and kk read K and k back from the table, so those entries must already exist.
        LateBinding.SetIndexedPropertyValueStatic(values, new Object[]{"KK"}, LZ(thisObject, engine, LateBinding.CallValue(thisObject, values, new Object[]{"K"}, false, true, engine)));
        LateBinding.SetIndexedPropertyValueStatic(values, new Object[]{"kk"}, LZ(thisObject, engine, LateBinding.CallValue(thisObject, values, new Object[]{"k"}, false, true, engine)));
        // a switches to "PM" from hour 12 on.
        if (new Relational((int)JSToken.GreaterThan).EvaluateRelational(hours, (Object)11) > 0) LateBinding.SetIndexedPropertyValueStatic(values, new Object[]{"a"}, "PM"); else LateBinding.SetIndexedPropertyValueStatic(values, new Object[]{"a"}, "AM");
        LateBinding.SetIndexedPropertyValueStatic(values, new Object[]{"m"}, minutes);
        LateBinding.SetIndexedPropertyValueStatic(values, new Object[]{"mm"}, LZ(thisObject, engine, minutes));
        LateBinding.SetIndexedPropertyValueStatic(values, new Object[]{"s"}, seconds);
        LateBinding.SetIndexedPropertyValueStatic(values, new Object[]{"ss"}, LZ(thisObject, engine, seconds));

        LateBinding charAt = new LateBinding("charAt");
        charAt.obj = Convert.ToObject(format, engine);
        LateBinding formatLength = new LateBinding("length");
        formatLength.obj = Convert.ToObject(format, engine);
        Relational lessThan = new Relational((int)JSToken.LessThan);
        Equality equal = new Equality((int)JSToken.Equal);
        Plus plus = new Plus();
        while (lessThan.EvaluateRelational(position, formatLength.GetNonMissingValue()) < 0) {
            currentChar = charAt.Call(new Object[]{position}, false, false, engine);
            token = "";
            // The first pass always matches currentChar, so each run holds at least one character
            // and position always advances. Past the end, charAt returns an empty string, which
            // also stops the run.
            while (equal.EvaluateEquality(charAt.Call(new Object[]{position}, false, false, engine), currentChar)
                && lessThan.EvaluateRelational(position, formatLength.GetNonMissingValue()) < 0) {
                token = plus.EvaluatePlus(token, charAt.Call(new Object[]{position}, false, false, engine));
                position++;
            }
            Object value = LateBinding.CallValue(thisObject, values, new Object[]{token}, false, true, engine);
            // When the lookup gives nothing, meaning a value loosely equal to null, the run is
            // appended as literal text. Found values are converted to strings before joining, so a
            // numeric 5 appears as "5".
            if (!Equality.JScriptEquals(value, System.DBNull.Value)) result = "" + Convert.ToString(result, true) + Convert.ToString(value, true); else result = plus.EvaluatePlus(result, token);
        }
        return result;
    }

    /// <summary>
    /// Returns the first n characters of s. An n of 0 or less gives "", and an n larger than the
    /// string's length returns s itself without conversion. left("abcdef", 3) gives "abc".
    /// </summary>
    [JSFunctionAttribute(JSFunctionAttributeEnum.HasThisObject | JSFunctionAttributeEnum.HasEngine)]
    public static Object left(Object @this, Microsoft.JScript.Vsa.VsaEngine engine, Object s, Object n) {
        Relational lessThanOrEqual = new Relational((int)JSToken.LessThanEqual);
        Relational greaterThan = new Relational((int)JSToken.GreaterThan);
        if (lessThanOrEqual.EvaluateRelational(n, (Object)0) <= 0) return ""; else if (greaterThan.EvaluateRelational(n, (Object)GlobalObject.String.Invoke(s).Length) > 0) return s; else {
            return StringPrototype.substring(GlobalObject.String.Invoke(s), 0, n);
        }
    }

    /// <summary>
    /// Returns the last n characters of s, with the same edge cases as left. substring swaps its
    /// arguments when start exceeds end, so right("abcdef", 2) calls substring(6, 4) and gets "ef".
    /// </summary>
    [JSFunctionAttribute(JSFunctionAttributeEnum.HasThisObject | JSFunctionAttributeEnum.HasEngine)]
    public static Object right(Object @this, Microsoft.JScript.Vsa.VsaEngine engine, Object s, Object n) {
        double length;
        Relational lessThanOrEqual = new Relational((int)JSToken.LessThanEqual);
        Relational greaterThan = new Relational((int)JSToken.GreaterThan);
        NumericBinary minus = new NumericBinary((int)JSToken.Minus);
        if (lessThanOrEqual.EvaluateRelational(n, (Object)0) <= 0) return ""; else if (greaterThan.EvaluateRelational(n, (Object)GlobalObject.String.Invoke(s).Length) > 0) return s; else {
            length = GlobalObject.String.Invoke(s).Length;
            return StringPrototype.substring(GlobalObject.String.Invoke(s), length, minus.EvaluateNumericBinary(length, n));
        }
    }

    /// <summary>
    /// Builds an array of n + 1 empty slots and joins it with s, placing s between the slots n
    /// times. For n = 3, the four slots join to "sss", and n = 0 gives "".
    /// </summary>
    [JSFunctionAttribute(JSFunctionAttributeEnum.HasThisObject | JSFunctionAttributeEnum.HasEngine)]
    public static Object repeat(Object @this, Microsoft.JScript.Vsa.VsaEngine engine, Object s, Object n) {
        Plus plus = new Plus();
        LateBinding join = new LateBinding("join");
        ArrayObject array = GlobalObject.Array.CreateInstance(new Object[]{plus.EvaluatePlus(n, (Object)1)});
        join.obj = array;
        return LateBinding.CallValue(array, join.GetNonMissingValue(), new Object[]{s}, false, false, engine);
    }

    [JSFunctionAttribute(JSFunctionAttributeEnum.HasThisObject | JSFunctionAttributeEnum.HasEngine)]
    public static Object space(Object @this, Microsoft.JScript.Vsa.VsaEngine engine, Object n) {
        // Passes the engine's current default this object rather than its own @this, as the other
        // helpers that call helpers do.
        return repeat(((IActivationObject)engine.ScriptObjectStackTop()).GetDefaultThisObject(), engine, " ", n);
    }

    [JSFunctionAttribute(JSFunctionAttributeEnum.HasThisObject | JSFunctionAttributeEnum.HasEngine)]
    public static Object lpad(Object @this, Microsoft.JScript.Vsa.VsaEngine engine, Object s, Object n) {
        Plus plus = new Plus();
        // Puts n spaces in front of s, then keeps the rightmost n characters. lpad("ab", 5) gives
        // "   ab", and a longer s is cut from the left, so lpad("abcdef", 3) gives "def".
        return right(((IActivationObject)engine.ScriptObjectStackTop()).GetDefaultThisObject(), engine, plus.EvaluatePlus(space(((IActivationObject)engine.ScriptObjectStackTop()).GetDefaultThisObject(), engine, n), s), n);
    }

    [JSFunctionAttribute(JSFunctionAttributeEnum.HasThisObject | JSFunctionAttributeEnum.HasEngine)]
    public static Object rpad(Object @this, Microsoft.JScript.Vsa.VsaEngine engine, Object s, Object n) {
        Plus plus = new Plus();
        // Appends n spaces to s, then keeps the first n characters. rpad("ab", 5) gives "ab   ",
        // and a longer s keeps only its first n characters.
        return left(((IActivationObject)engine.ScriptObjectStackTop()).GetDefaultThisObject(), engine, plus.EvaluatePlus(s, space(((IActivationObject)engine.ScriptObjectStackTop()).GetDefaultThisObject(), engine, n)), n);
    }

    [JSFunctionAttribute(JSFunctionAttributeEnum.HasThisObject | JSFunctionAttributeEnum.HasEngine)]
    public static Object baseName(Object @this, Microsoft.JScript.Vsa.VsaEngine engine, Object o) {
        LateBinding name = new LateBinding("Name");
        LateBinding split = new LateBinding("split");
        GlobalScope globalScope = ((IActivationObject)engine.ScriptObjectStackTop()).GetGlobalScope();
        name.obj = Convert.ToObject(o, engine);
        split.obj = Convert.ToObject(name.GetNonMissingValue(), engine);
        // Returns everything before the first dot of o.Name, so "report.final.txt" gives "report".
        // A name without a dot comes back whole.
        return LateBinding.CallValue((Object)globalScope, split.Call(new Object[]{"."}, false, false, engine), new Object[]{(Object)0}, false, true, engine);
    }

    [JSFunctionAttribute(JSFunctionAttributeEnum.HasThisObject | JSFunctionAttributeEnum.HasEngine)]
    public static Object baseNameUpperCase(Object @this, Microsoft.JScript.Vsa.VsaEngine engine, Object o) {
        LateBinding toUpperCase = new LateBinding("toUpperCase");
        // Uppercases the result of baseName, so "report.txt" gives "REPORT".
        toUpperCase.obj = Convert.ToObject(baseName(((IActivationObject)engine.ScriptObjectStackTop()).GetDefaultThisObject(), engine, o), engine);
        return toUpperCase.Call(new Object[0], false, false, engine);
    }

    [JSFunctionAttribute(JSFunctionAttributeEnum.HasThisObject | JSFunctionAttributeEnum.HasEngine)]
    public static Object baseNameProperCase(Object @this, Microsoft.JScript.Vsa.VsaEngine engine, Object o) {
        Object name;
        LateBinding firstSubstring = new LateBinding("substring");
        LateBinding toUpperCase = new LateBinding("toUpperCase");
        LateBinding restSubstring = new LateBinding("substring");
        Plus plus = new Plus();
        name = baseName(((IActivationObject)engine.ScriptObjectStackTop()).GetDefaultThisObject(), engine, o);
        firstSubstring.obj = Convert.ToObject(name, engine);
        toUpperCase.obj = Convert.ToObject(firstSubstring.Call(new Object[]{(Object)0, (Object)1}, false, false, engine), engine);
        Object first = toUpperCase.Call(new Object[0], false, false, engine);
        restSubstring.obj = Convert.ToObject(name, engine);
        // Uppercases only the first character and leaves the rest unchanged, so "myFile.txt" gives
        // "MyFile". An empty base name gives "".
        return plus.EvaluatePlus(first, restSubstring.Call(new Object[]{(Object)1}, false, false, engine));
    }
}
