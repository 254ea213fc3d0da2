// Stand-in for the MSXML document that new ActiveXObject("Microsoft.XMLDOM") gives on Windows, a
// COM library that can't be had here: the members that TemplateGenerator and XmlParser call, over
// System.Xml.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml;

[ProgId("Microsoft.XMLDOM")]
public class DOMDocument {
    private readonly XmlDocument document = new XmlDocument();
    public bool async = true;
    public bool resolveExternals = true;

    public bool load(string path) {
        if (!resolveExternals) document.XmlResolver = null;
        using (Stream stream = File.OpenRead(path)) document.Load(stream);
        return true;
    }

    public DOMNode documentElement {
        get { return new DOMNode(document.DocumentElement); }
    }
}

public class DOMNode {
    private readonly XmlNode node;

    public DOMNode(XmlNode node) {
        this.node = node;
    }

    public string tagName {
        get { return node.Name; }
    }

    public string nodeName {
        get { return node.Name; }
    }

    public string nodeValue {
        get { return node.Value; }
    }

    // System.Xml numbers the node types as the DOM does: 1 an element, 2 an attribute, 3 text.
    public int nodeType {
        get { return (int)node.NodeType; }
    }

    public string text {
        get { return node.InnerText; }
    }

    public DOMNodeList attributes {
        get { return new DOMNodeList(node.Attributes); }
    }

    public DOMNodeList childNodes {
        get { return new DOMNodeList(node.ChildNodes); }
    }
}

public class DOMNodeList {
    private readonly List<XmlNode> nodes;

    public DOMNodeList(IEnumerable nodes) {
        this.nodes = nodes.Cast<XmlNode>().ToList();
    }

    public int length {
        get { return nodes.Count; }
    }

    public DOMNode item(int index) {
        return new DOMNode(nodes[index]);
    }
}
