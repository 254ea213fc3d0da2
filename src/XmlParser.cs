using System;
using Microsoft.JScript;
using Microsoft.JScript.Vsa;
using Convert = Microsoft.JScript.Convert;

/// <summary>
/// Made by new XmlParserFactory(), one for each XML data file. parseDocument turns an element of
/// the Microsoft.XMLDOM document into a script object for templates.
/// </summary>
public class XmlParser {

    /// <summary>
    /// Each attribute becomes a string property of its name, and each child element is parsed the
    /// same way and added to an array under its tag name, so that a template loops over one child or
    /// many alike. The element's text is kept under "text".
    /// </summary>
    public Object parseDocument(Object element) {
        VsaEngine engine = VsaEngine.CreateEngine();
        Object result = GlobalObject.Object.CreateInstance(new Object[0]);
        Relational lessThan = new Relational((int)JSToken.LessThan);
        Equality equal = new Equality((int)JSToken.Equal);
        LateBinding attributes = new LateBinding("attributes");
        LateBinding childNodes = new LateBinding("childNodes");
        LateBinding length = new LateBinding("length");
        LateBinding item = new LateBinding("item");
        LateBinding nodeName = new LateBinding("nodeName");
        LateBinding nodeValue = new LateBinding("nodeValue");
        LateBinding nodeType = new LateBinding("nodeType");
        LateBinding tagName = new LateBinding("tagName");
        LateBinding push = new LateBinding("push");
        LateBinding text = new LateBinding("text");

        attributes.obj = Convert.ToObject(element, engine);
        length.obj = item.obj = attributes.GetNonMissingValue();
        for (double i = 0; lessThan.EvaluateRelational(i, length.GetNonMissingValue()) < 0; i++) {
            nodeName.obj = nodeValue.obj = item.Call(new Object[]{i}, false, false, engine);
            LateBinding.SetIndexedPropertyValueStatic(result, new Object[]{nodeName.GetNonMissingValue()}, Convert.ToString(nodeValue.GetNonMissingValue(), true));
        }
        childNodes.obj = Convert.ToObject(element, engine);
        length.obj = item.obj = childNodes.GetNonMissingValue();
        for (double i = 0; lessThan.EvaluateRelational(i, length.GetNonMissingValue()) < 0; i++) {
            Object child = item.Call(new Object[]{i}, false, false, engine);
            nodeType.obj = tagName.obj = child;
            // Only element nodes (type 1) are kept; text and comments are left out.
            if (!equal.EvaluateEquality(nodeType.GetNonMissingValue(), (Object)1)) continue;
            Object name = tagName.GetNonMissingValue();
            // Loose equality treats undefined like null, so the first child of a name starts its array.
            if (Equality.JScriptEquals(LateBinding.CallValue(result, result, new Object[]{name}, false, true, engine), DBNull.Value)) LateBinding.SetIndexedPropertyValueStatic(result, new Object[]{name}, Globals.ConstructArrayLiteral(new Object[0]));
            push.obj = LateBinding.CallValue(result, result, new Object[]{name}, false, true, engine);
            push.Call(new Object[]{parseDocument(child)}, false, false, engine);
        }
        text.obj = Convert.ToObject(element, engine);
        LateBinding.SetIndexedPropertyValueStatic(result, new Object[]{"text"}, text.GetNonMissingValue());
        return result;
    }
}
