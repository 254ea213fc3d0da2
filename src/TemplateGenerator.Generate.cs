/*
 * Runs a command-line code generator. Run calls Generate, which reads the options, loads the
 * template and expands its include directives, and gathers file listings and data files into one
 * script object. It then has TrimPath's parseTemplate compile the text and writes the result of
 * processing that object to the output file. RunState holds every local as a field and copies them
 * into the slots of the engine's current stack frame before each step that runs script code, then
 * reads them back. Exceptions thrown in Generate reach Run, which prints only their message.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using Microsoft.JScript;
public partial class TemplateGenerator : Microsoft.JScript.GlobalScope
{
    /// <summary>
    /// Each field maps to one fixed slot, 0 to 21, in the frame's localVars. SaveTo and LoadFrom
    /// must use the same slot for each field, or values land in the wrong variable.
    /// </summary>
    private sealed class RunState
    {
        public System.String[] Args;
        public System.Object TemplatePath;
        public Microsoft.JScript.ArrayObject DirectorySpecs;
        public Microsoft.JScript.ArrayObject DataFiles;
        public System.String OutputPath;
        public System.Object Data;
        public System.Double Index;
        public System.Object TemplateText;
        public System.Object PathParts;
        public System.Object FileMask;
        public System.Object DirectoryPath;
        public System.IO.DirectoryInfo Directory;
        public System.Object DataFile;
        public System.Object XmlDocument;
        public System.Object XmlParser;
        public System.IO.StreamReader Reader;
        public System.Object Template;
        public System.Object ParseError;
        public System.Object Output;
        public System.IO.FileStream OutputStream;
        public System.IO.StreamWriter Writer;
        public System.Object Error;

        /// <summary>
        /// The top of the engine's script object stack must be a StackFrame with at least 22 local
        /// slots, or the cast or an index fails.
        /// </summary>
        public void SaveTo(Microsoft.JScript.Vsa.VsaEngine engine)
        {
            System.Object[] frame = ((Microsoft.JScript.StackFrame)engine.ScriptObjectStackTop()).localVars;
            frame[0] = Args;
            frame[1] = TemplatePath;
            frame[2] = DirectorySpecs;
            frame[3] = DataFiles;
            frame[4] = OutputPath;
            frame[5] = Data;
            frame[6] = Index;
            frame[7] = TemplateText;
            frame[8] = PathParts;
            frame[9] = FileMask;
            frame[10] = DirectoryPath;
            frame[11] = Directory;
            frame[12] = DataFile;
            frame[13] = XmlDocument;
            frame[14] = XmlParser;
            frame[15] = Reader;
            frame[16] = Template;
            frame[17] = ParseError;
            frame[18] = Output;
            frame[19] = OutputStream;
            frame[20] = Writer;
            frame[21] = Error;
        }

        /// <summary>
        /// Reads the slots back after script code has run and converts the typed ones: Args to a
        /// string array, the two lists to script arrays, OutputPath to a string and Index to a
        /// number. The direct casts to DirectoryInfo, StreamReader, FileStream and StreamWriter
        /// throw if a slot holds a non-null value of another type.
        /// </summary>
        public void LoadFrom(Microsoft.JScript.Vsa.VsaEngine engine)
        {
            System.Object[] frame = ((Microsoft.JScript.StackFrame)engine.ScriptObjectStackTop()).localVars;
            Args = (System.String[])Microsoft.JScript.Convert.ToNativeArray(frame[0], typeof(System.String).TypeHandle);
            TemplatePath = frame[1];
            DirectorySpecs = (Microsoft.JScript.ArrayObject)Microsoft.JScript.Convert.ToObject2(frame[2], engine);
            DataFiles = (Microsoft.JScript.ArrayObject)Microsoft.JScript.Convert.ToObject2(frame[3], engine);
            OutputPath = Microsoft.JScript.Convert.ToString(frame[4], true);
            Data = frame[5];
            Index = Microsoft.JScript.Convert.ToNumber(frame[6]);
            TemplateText = frame[7];
            PathParts = frame[8];
            FileMask = frame[9];
            DirectoryPath = frame[10];
            Directory = (System.IO.DirectoryInfo)frame[11];
            DataFile = frame[12];
            XmlDocument = frame[13];
            XmlParser = frame[14];
            Reader = (System.IO.StreamReader)frame[15];
            Template = frame[16];
            ParseError = frame[17];
            Output = frame[18];
            OutputStream = (System.IO.FileStream)frame[19];
            Writer = (System.IO.StreamWriter)frame[20];
            Error = frame[21];
        }
    }

    /// <summary>
    /// Any exception from Generate becomes a script error value, and only its message is printed.
    /// This covers an option with no value after it and a missing file. The state is saved to the
    /// frame on both paths, so the caller's frame ends with the final values.
    /// </summary>
    [Microsoft.JScript.JSFunctionAttribute(Microsoft.JScript.JSFunctionAttributeEnum.HasThisObject | Microsoft.JScript.JSFunctionAttributeEnum.HasStackFrame | Microsoft.JScript.JSFunctionAttributeEnum.HasEngine)]
    public static void Run(System.Object @this, Microsoft.JScript.Vsa.VsaEngine engine)
    {
        RunState state = new RunState();
        try
        {
            Generate(state, engine);
        }
        catch (System.Exception ex)
        {
            state.Error = Microsoft.JScript.Try.JScriptExceptionValue(ex, engine);
            Microsoft.JScript.LateBinding message = new Microsoft.JScript.LateBinding("message");
            message.obj = Microsoft.JScript.Convert.ToObject(state.Error, engine);
            Microsoft.JScript.ScriptStream.WriteLine(Microsoft.JScript.Convert.ToString(message.GetNonMissingValue(), true));
        }
        state.SaveTo(engine);
    }

    private static void Generate(RunState state, Microsoft.JScript.Vsa.VsaEngine engine)
    {
        // The defaults are no template, no directory specs, no data files and out.txt in the
        // current directory. Data starts as an empty object that collects every listing and data
        // value handed to the template.
        state.Args = System.Environment.GetCommandLineArgs();
        state.TemplatePath = System.DBNull.Value;
        state.DirectorySpecs = Microsoft.JScript.Globals.ConstructArrayLiteral(new System.Object[0]);
        state.DataFiles = Microsoft.JScript.Globals.ConstructArrayLiteral(new System.Object[0]);
        state.OutputPath = "out.txt";
        state.Data = engine.GetOriginalObjectConstructor().ConstructObject();
        // GetCommandLineArgs puts the program path at index 0, so options start at 1. Each option
        // takes the next argument as its value, hence the step of 2: for "jst.exe -t a.tpl -o
        // b.txt", Index is 1 and then 3.
        for (state.Index = 1; state.Index < state.Args.Length; state.Index += 2)
        {
            // A repeated option overwrites the earlier value. If an option is the last argument,
            // reading Index + 1 runs past the array, and the exception ends the run in Run.
            System.String option = ArgumentAt(state.Args, state.Index);
            switch (option)
            {
                case "-t":
                    state.TemplatePath = ArgumentAt(state.Args, state.Index + 1);
                    break;
                case "-d":
                    // The value is split on commas, so "-d src\*.cs,lib" yields two specs. Spaces
                    // around the commas stay part of the names.
                    state.DirectorySpecs = Microsoft.JScript.StringPrototype.split(ArgumentAt(state.Args, state.Index + 1), engine, ",", Microsoft.JScript.Missing.Value);
                    break;
                case "-i":
                    state.DataFiles = Microsoft.JScript.StringPrototype.split(ArgumentAt(state.Args, state.Index + 1), engine, ",", Microsoft.JScript.Missing.Value);
                    break;
                case "-o":
                    state.OutputPath = ArgumentAt(state.Args, state.Index + 1);
                    break;
                // Any other argument prints usage and ends the run with no output file. This
                // includes a value that got out of step with its option because an option before
                // it had no value.
                default:
                    usage(DefaultThis(engine), engine);
                    return;
            }
        }
        // A template path that was never set converts to false, as does an empty string given to
        // -t, and both end with usage.
        if (!Microsoft.JScript.Convert.ToBoolean(state.TemplatePath, true))
        {
            usage(DefaultThis(engine), engine);
            return;
        }
        // The template is read whole, and its include directives are replaced recursively before
        // anything is parsed.
        state.TemplateText = processIncludes(DefaultThis(engine), engine, getTemplate(DefaultThis(engine), engine, state.TemplatePath));

        Microsoft.JScript.Relational moreDirectories = new Microsoft.JScript.Relational((System.Int32)Microsoft.JScript.JSToken.LessThan);
        Microsoft.JScript.LateBinding split = new Microsoft.JScript.LateBinding("split");
        Microsoft.JScript.LateBinding partsLength = new Microsoft.JScript.LateBinding("length");
        Microsoft.JScript.NumericBinary lastPartIndex = new Microsoft.JScript.NumericBinary((System.Int32)Microsoft.JScript.JSToken.Minus);
        Microsoft.JScript.LateBinding remainingLength = new Microsoft.JScript.LateBinding("length");
        Microsoft.JScript.NumericBinary removedPartIndex = new Microsoft.JScript.NumericBinary((System.Int32)Microsoft.JScript.JSToken.Minus);
        Microsoft.JScript.LateBinding join = new Microsoft.JScript.LateBinding("join");
        Microsoft.JScript.Equality isEmpty = new Microsoft.JScript.Equality((System.Int32)Microsoft.JScript.JSToken.Equal);
        Microsoft.JScript.LateBinding dotIndexOf = new Microsoft.JScript.LateBinding("indexOf");
        Microsoft.JScript.Equality hasNoDot = new Microsoft.JScript.Equality((System.Int32)Microsoft.JScript.JSToken.Equal);
        // Each spec is split on backslashes: the last part is the file mask and the rest is the
        // directory. For src\gen\*.cs the parts are src, gen and *.cs, so the mask is *.cs. Once
        // the last element is deleted, the join gives src\gen\ with a trailing backslash.
        for (state.Index = 0; moreDirectories.EvaluateRelational(state.Index, state.DirectorySpecs.length) < 0; state.Index += 1)
        {
            split.obj = Microsoft.JScript.Convert.ToObject(state.DirectorySpecs[state.Index], engine);
            state.PathParts = split.Call(new System.Object[] { "\\" }, false, false, engine);
            // Indexing the parts array goes through script late binding on the current frame, so
            // the locals are saved before and reloaded after.
            state.SaveTo(engine);
            System.Object thisObject = DefaultThis(engine);
            System.Object[] lastIndex = new System.Object[1];
            partsLength.obj = Microsoft.JScript.Convert.ToObject(state.PathParts, engine);
            lastIndex[0] = lastPartIndex.EvaluateNumericBinary(partsLength.GetNonMissingValue(), (System.Object)1);
            // CallValue with the bracket flag set indexes parts[length - 1], the last part.
            System.Object fileMask = Microsoft.JScript.LateBinding.CallValue(thisObject, state.PathParts, lastIndex, false, true, engine);
            state.LoadFrom(engine);
            state.FileMask = fileMask;
            remainingLength.obj = Microsoft.JScript.Convert.ToObject(state.PathParts, engine);
            System.Object removedIndex = removedPartIndex.EvaluateNumericBinary(remainingLength.GetNonMissingValue(), (System.Object)1);
            // Deleting an array element leaves the length unchanged, and the emptied slot joins as
            // an empty string; that is where the trailing backslash comes from.
            Microsoft.JScript.LateBinding.DeleteMember(state.PathParts, Microsoft.JScript.Convert.ToString(removedIndex, true));
            join.obj = Microsoft.JScript.Convert.ToObject(state.PathParts, engine);
            state.DirectoryPath = join.Call(new System.Object[] { "\\" }, false, false, engine);
            // A spec with no backslash, such as *.cs, leaves only an empty string after the join,
            // so the current directory is used.
            if (isEmpty.EvaluateEquality(state.DirectoryPath, ""))
            {
                state.DirectoryPath = ".\\";
            }
            dotIndexOf.obj = Microsoft.JScript.Convert.ToObject(state.FileMask, engine);
            // A last part with no dot is taken as a directory name, not a mask. For src\lib the
            // directory becomes "src\" joined with "\lib", and the mask becomes *.*, which matches
            // every file.
            if (hasNoDot.EvaluateEquality(dotIndexOf.Call(new System.Object[] { "." }, false, false, engine), (System.Object)(-1)))
            {
                state.DirectoryPath = Microsoft.JScript.Plus.DoOp(Microsoft.JScript.Convert.ToString(state.DirectoryPath, true), "\\" + Microsoft.JScript.Convert.ToString(state.FileMask, true));
                state.FileMask = "*.*";
            }
            state.Directory = new System.IO.DirectoryInfo(Microsoft.JScript.Convert.ToString(state.DirectoryPath, true));
            // The FileInfo array for the first spec is stored as data.files1, the second as
            // data.files2, and so on. A directory that doesn't exist makes GetFiles throw, which
            // ends the run through Run.
            Microsoft.JScript.LateBinding.SetIndexedPropertyValueStatic(state.Data, new System.Object[]
                {
                    "files" + Microsoft.JScript.NumberPrototype.toString(state.Index + 1, Microsoft.JScript.Missing.Value)
                }, state.Directory.GetFiles(Microsoft.JScript.Convert.ToString(state.FileMask, true)));
        }

        Microsoft.JScript.Relational moreDataFiles = new Microsoft.JScript.Relational((System.Int32)Microsoft.JScript.JSToken.LessThan);
        Microsoft.JScript.LateBinding toLowerCase = new Microsoft.JScript.LateBinding("toLowerCase");
        Microsoft.JScript.LateBinding xmlIndexOf = new Microsoft.JScript.LateBinding("indexOf");
        Microsoft.JScript.Relational isXml = new Microsoft.JScript.Relational((System.Int32)Microsoft.JScript.JSToken.GreaterThan);
        Microsoft.JScript.LateBinding asyncProperty = new Microsoft.JScript.LateBinding("async");
        Microsoft.JScript.LateBinding resolveExternalsProperty = new Microsoft.JScript.LateBinding("resolveExternals");
        Microsoft.JScript.LateBinding load = new Microsoft.JScript.LateBinding("load");
        Microsoft.JScript.LateBinding documentElement = new Microsoft.JScript.LateBinding("documentElement");
        Microsoft.JScript.LateBinding tagName = new Microsoft.JScript.LateBinding("tagName");
        Microsoft.JScript.LateBinding parseDocument = new Microsoft.JScript.LateBinding("parseDocument");
        Microsoft.JScript.LateBinding rootElement = new Microsoft.JScript.LateBinding("documentElement");
        Microsoft.JScript.LateBinding jsIndexOf = new Microsoft.JScript.LateBinding("indexOf");
        Microsoft.JScript.Relational isJs = new Microsoft.JScript.Relational((System.Int32)Microsoft.JScript.JSToken.GreaterThan);
        Microsoft.JScript.LateBinding jsonIndexOf = new Microsoft.JScript.LateBinding("indexOf");
        Microsoft.JScript.Relational isJson = new Microsoft.JScript.Relational((System.Int32)Microsoft.JScript.JSToken.GreaterThan);
        // Each name is lowercased, and the lowercased name is also the path that gets opened. The
        // type is chosen by a substring match, not by the ending, so one name can match more than
        // one branch.
        for (state.Index = 0; moreDataFiles.EvaluateRelational(state.Index, state.DataFiles.length) < 0; state.Index += 1)
        {
            toLowerCase.obj = Microsoft.JScript.Convert.ToObject(state.DataFiles[state.Index], engine);
            state.DataFile = toLowerCase.Call(new System.Object[0], false, false, engine);
            xmlIndexOf.obj = Microsoft.JScript.Convert.ToObject(state.DataFile, engine);
            // Loading is made synchronous so that documentElement can be read as soon as load
            // returns, and external references are not resolved.
            if (isXml.EvaluateRelational(xmlIndexOf.Call(new System.Object[] { ".xml" }, false, false, engine), (System.Object)(-1)) > 0)
            {
                state.XmlDocument = Microsoft.JScript.GlobalObject.ActiveXObject.CreateInstance(new System.Object[] { "Microsoft.XMLDOM" });
                asyncProperty.obj = Microsoft.JScript.Convert.ToObject(state.XmlDocument, engine);
                asyncProperty.SetValue(false);
                resolveExternalsProperty.obj = Microsoft.JScript.Convert.ToObject(state.XmlDocument, engine);
                resolveExternalsProperty.SetValue(false);
                load.obj = Microsoft.JScript.Convert.ToObject(state.XmlDocument, engine);
                load.Call(new System.Object[] { state.DataFile }, false, false, engine);
                // XmlParserFactory is called as a constructor. Its parseDocument result for the
                // root element is stored under the root's tag name, so a document whose root is
                // <config> becomes data.config.
                state.XmlParser = Microsoft.JScript.LateBinding.CallValue(DefaultThis(engine), XmlParserFactory, new System.Object[0], true, false, engine);
                documentElement.obj = Microsoft.JScript.Convert.ToObject(state.XmlDocument, engine);
                tagName.obj = Microsoft.JScript.Convert.ToObject(documentElement.GetNonMissingValue(), engine);
                System.Object[] key = new System.Object[] { tagName.GetNonMissingValue() };
                parseDocument.obj = Microsoft.JScript.Convert.ToObject(state.XmlParser, engine);
                rootElement.obj = Microsoft.JScript.Convert.ToObject(state.XmlDocument, engine);
                Microsoft.JScript.LateBinding.SetIndexedPropertyValueStatic(state.Data, key, parseDocument.Call(new System.Object[] { rootElement.GetNonMissingValue() }, false, false, engine));
            }
            jsIndexOf.obj = Microsoft.JScript.Convert.ToObject(state.DataFile, engine);
            // ".json" contains ".js", so a JSON file already counts as a script here; isJsonFile
            // decides only the wrapping.
            System.Boolean isScript = isJs.EvaluateRelational(jsIndexOf.Call(new System.Object[] { ".js" }, false, false, engine), (System.Object)(-1)) > 0;
            jsonIndexOf.obj = Microsoft.JScript.Convert.ToObject(state.DataFile, engine);
            System.Boolean isJsonFile = isJson.EvaluateRelational(jsonIndexOf.Call(new System.Object[] { ".json" }, false, false, engine), (System.Object)(-1)) > 0;
            isScript = isScript || isJsonFile;
            // A ".json" file is read the same way, but its whole text is evaluated as one value,
            // inside parentheses, so that an object's "{" does not open a block.
            if (isScript)
            {
                state.Reader = new System.IO.StreamReader(Microsoft.JScript.Convert.ToString(state.DataFile, true));
                // The key uses the file's position in the -i list, so the second file becomes
                // data2 even if the first one was XML.
                System.Object target = state.Data;
                System.Object[] key = new System.Object[]
                {
                    "data" + Microsoft.JScript.NumberPrototype.toString(state.Index + 1, Microsoft.JScript.Missing.Value)
                };
                // The reader is closed before evaluation, so the file is released even if its text
                // fails to evaluate.
                System.String text = state.Reader.ReadToEnd();
                state.Reader.Close();
                // Evaluation runs against the current stack frame, so the locals are written to
                // the frame first and read back afterwards, keeping the fields and the frame in
                // step.
                state.SaveTo(engine);
                // The stored value is the completion value of the text, so a script file
                // contributes whatever its last statement evaluates to.
                System.Object value = Microsoft.JScript.Eval.JScriptEvaluate(isJsonFile ? "(" + text + ")" : text, null, engine);
                state.LoadFrom(engine);
                Microsoft.JScript.LateBinding.SetIndexedPropertyValueStatic(target, key, value);
            }
        }

        // Template stays DBNull if parsing fails. That path prints the message and returns before
        // the output file is opened, so an earlier output file is left as it was.
        state.Template = System.DBNull.Value;
        Microsoft.JScript.LateBinding parseTemplate = new Microsoft.JScript.LateBinding("parseTemplate");
        try
        {
            // parseTemplate is looked up on TrimPath at run time and given the fully expanded
            // text.
            parseTemplate.obj = Microsoft.JScript.Convert.ToObject(TrimPath, engine);
            state.Template = parseTemplate.Call(new System.Object[] { state.TemplateText }, false, false, engine);
        }
        catch (System.Exception ex)
        {
            state.ParseError = Microsoft.JScript.Try.JScriptExceptionValue(ex, engine);
            Microsoft.JScript.LateBinding message = new Microsoft.JScript.LateBinding("message");
            message.obj = Microsoft.JScript.Convert.ToObject(state.ParseError, engine);
            Microsoft.JScript.ScriptStream.WriteLine("Error parsing template: " + Microsoft.JScript.Convert.ToString(message.GetNonMissingValue(), true));
            return;
        }
        Microsoft.JScript.LateBinding process = new Microsoft.JScript.LateBinding("process");
        process.obj = Microsoft.JScript.Convert.ToObject(state.Template, engine);
        // The whole data object is the template's only input. The result is written in full to
        // OutputPath, which is created, or truncated if it exists, first.
        state.Output = process.Call(new System.Object[] { state.Data }, false, false, engine);
        state.OutputStream = System.IO.File.Open(state.OutputPath, System.IO.FileMode.Create, System.IO.FileAccess.Write);
        state.Writer = new System.IO.StreamWriter(state.OutputStream);
        state.Writer.Write(state.Output);
        state.Writer.Close();
        state.OutputStream.Close();
    }

    /// <summary>
    /// Script loop counters are doubles. The index is checked to be an integer and cast with
    /// overflow checking, and an index past the end of the array throws.
    /// </summary>
    private static System.String ArgumentAt(System.String[] args, System.Double index)
    {
        return args[checked((System.Int32)Microsoft.JScript.Convert.CheckIfDoubleIsInteger(index))];
    }

    /// <summary>
    /// Returns the default this object of the activation object on top of the engine's script
    /// object stack; the helper calls in Generate pass it as their this.
    /// </summary>
    private static System.Object DefaultThis(Microsoft.JScript.Vsa.VsaEngine engine)
    {
        return ((Microsoft.JScript.IActivationObject)engine.ScriptObjectStackTop()).GetDefaultThisObject();
    }

    /// <summary>
    /// Prints the option summary to the script output stream. Generate calls it for an unknown
    /// option and for a missing template.
    /// </summary>
    [Microsoft.JScript.JSFunctionAttribute(Microsoft.JScript.JSFunctionAttributeEnum.HasThisObject | Microsoft.JScript.JSFunctionAttributeEnum.HasEngine)]
    public static void usage(System.Object @this, Microsoft.JScript.Vsa.VsaEngine engine)
    {
        Microsoft.JScript.ScriptStream.WriteLine("Trimpath Javascript Tempates used as a code generator");
        Microsoft.JScript.ScriptStream.WriteLine("Usage: jst.exe");
        Microsoft.JScript.ScriptStream.WriteLine("  -t template_file");
        Microsoft.JScript.ScriptStream.WriteLine("  {-d dir_spec,dir_spec,...}");
        Microsoft.JScript.ScriptStream.WriteLine("  {-i data_file,data_file,...}");
        Microsoft.JScript.ScriptStream.WriteLine("  -o out_file");
    }
    /// <summary>
    /// Reads the whole file at the given path, after converting the path to a string, and closes
    /// it. A file that doesn't exist makes File.Open throw to the caller.
    /// </summary>
    [Microsoft.JScript.JSFunctionAttribute(Microsoft.JScript.JSFunctionAttributeEnum.HasThisObject | Microsoft.JScript.JSFunctionAttributeEnum.HasEngine)]
    public static System.String getTemplate(System.Object @this, Microsoft.JScript.Vsa.VsaEngine engine, System.Object filePath)
    {
        System.IO.FileStream stream = System.IO.File.Open(Microsoft.JScript.Convert.ToString(filePath, true), System.IO.FileMode.Open, System.IO.FileAccess.Read);
        System.IO.StreamReader reader = new System.IO.StreamReader(stream);
        System.String text = reader.ReadToEnd();
        reader.Close();
        stream.Close();
        return text;
    }
    /// <summary>
    /// Replaces each #include "path" in the text with that file's contents, which a recursive call
    /// expands first. _includeCount is shared by every call, so MAX_INCLUDE_COUNT bounds the total
    /// across all nesting levels; this also ends a chain in which a file includes itself.
    /// </summary>
    [Microsoft.JScript.JSFunctionAttribute(Microsoft.JScript.JSFunctionAttributeEnum.HasThisObject | Microsoft.JScript.JSFunctionAttributeEnum.HasEngine)]
    public static System.Object processIncludes(System.Object @this, Microsoft.JScript.Vsa.VsaEngine engine, System.Object templateText)
    {
        System.String includeTag = default(System.String);
        System.Object start = default(System.Object);
        System.Object end = default(System.Object);
        System.Double quoteLength = default(System.Double);
        System.Object includePath = default(System.Object);
        System.Object directive = default(System.Object);
        System.Object includedText = default(System.Object);
        Microsoft.JScript.LateBinding firstIndexOf = new Microsoft.JScript.LateBinding("indexOf");
        Microsoft.JScript.Equality notFound = new Microsoft.JScript.Equality((System.Int32)Microsoft.JScript.JSToken.NotEqual);
        Microsoft.JScript.Relational belowLimit = new Microsoft.JScript.Relational((System.Int32)Microsoft.JScript.JSToken.LessThan);
        Microsoft.JScript.LateBinding closingIndexOf = new Microsoft.JScript.LateBinding("indexOf");
        Microsoft.JScript.Plus closingStart = new Microsoft.JScript.Plus();
        Microsoft.JScript.PostOrPrefixOperator incrementCount = new Microsoft.JScript.PostOrPrefixOperator((System.Int32)Microsoft.JScript.PostOrPrefix.PostfixIncrement);
        Microsoft.JScript.Relational quoteFollows = new Microsoft.JScript.Relational((System.Int32)Microsoft.JScript.JSToken.GreaterThan);
        Microsoft.JScript.LateBinding pathSubstring = new Microsoft.JScript.LateBinding("substring");
        Microsoft.JScript.Plus pathStart = new Microsoft.JScript.Plus();
        Microsoft.JScript.LateBinding directiveSubstring = new Microsoft.JScript.LateBinding("substring");
        Microsoft.JScript.Plus directiveEnd = new Microsoft.JScript.Plus();
        Microsoft.JScript.LateBinding replace = new Microsoft.JScript.LateBinding("replace");
        Microsoft.JScript.LateBinding nextIndexOf = new Microsoft.JScript.LateBinding("indexOf");
        // The tag is 10 characters long: the keyword, a space and the opening quote.
        includeTag = "#include \"";
        firstIndexOf.obj = Microsoft.JScript.Convert.ToObject(templateText, engine);
        start = firstIndexOf.Call(new System.Object[]
            {
                includeTag
            }, false, false, engine);
        // The loop runs while a tag was found and the total count is under the limit. Once the
        // limit is reached, any remaining directives stay in the text unchanged.
        while (!notFound.EvaluateEquality(start, -1) && belowLimit.EvaluateRelational(_includeCount, MAX_INCLUDE_COUNT) < 0)
        {
            closingIndexOf.obj = Microsoft.JScript.Convert.ToObject(templateText, engine);
            // The closing quote is searched for from just past the opening quote. For #include
            // "a.txt" at position 0, the search starts at 10 and finds the quote at 15.
            end = closingIndexOf.Call(new System.Object[]
                {
                    "\"",
                    closingStart.EvaluatePlus(start, includeTag.Length)
                }, false, false, engine);
            quoteLength = 1;
            System.Object count = _includeCount;
            // The count rises before the closing quote is checked, so a directive that fails still
            // counts.
            _includeCount = incrementCount.EvaluatePostOrPrefix(ref count);
            // With no closing quote, indexOf returns -1, which is below start, so the else branch
            // throws.
            if (quoteFollows.EvaluateRelational(end, start) > 0)
            {
                pathSubstring.obj = Microsoft.JScript.Convert.ToObject(templateText, engine);
                // With the numbers above, the path is substring(10, 15), which is a.txt, and the
                // directive is substring(0, 16), which includes the closing quote.
                includePath = pathSubstring.Call(new System.Object[]
                    {
                        pathStart.EvaluatePlus(start, includeTag.Length),
                        end
                    }, false, false, engine);
                directiveSubstring.obj = Microsoft.JScript.Convert.ToObject(templateText, engine);
                directive = directiveSubstring.Call(new System.Object[]
                    {
                        start,
                        directiveEnd.EvaluatePlus(end, quoteLength)
                    }, false, false, engine);
                includedText = processIncludes(DefaultThis(engine), engine, getTemplate(DefaultThis(engine), engine, includePath));
                replace.obj = Microsoft.JScript.Convert.ToObject(templateText, engine);
                // A string pattern makes replace change only the first match of the directive
                // text.
                templateText = replace.Call(new System.Object[]
                    {
                        directive,
                        includedText
                    }, false, false, engine);
                nextIndexOf.obj = Microsoft.JScript.Convert.ToObject(templateText, engine);
                // The next search resumes at start, where the inserted text now begins; the
                // recursive call has already expanded that text.
                start = nextIndexOf.Call(new System.Object[]
                    {
                        includeTag,
                        start
                    }, false, false, engine);
            }
            else throw Microsoft.JScript.Throw.JScriptThrow("Include is missing closing quote");
        }
        return templateText;
    }
}
