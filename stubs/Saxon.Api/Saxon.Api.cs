// Stand-in for Saxonica's Saxon-HE .NET API (Saxon.Api), which no package registry serves here.
// Only the members MelroLia's ValidationEngine calls; the work is handed on to System.Xml:
// documents are XPathDocuments, XPath goes through XPathNavigator (XPath 1.0), stylesheets through
// XslCompiledTransform (XSLT 1.0 - the shipped validation rules are written for it).
using System.Xml;
using System.Xml.XPath;
using System.Xml.Xsl;

namespace Saxon.Api
{
    public sealed class Processor
    {
        public DocumentBuilder NewDocumentBuilder() => new DocumentBuilder();
        public XPathCompiler NewXPathCompiler() => new XPathCompiler();
        public XsltCompiler NewXsltCompiler() => new XsltCompiler();
    }

    public sealed class QName
    {
        public QName(string uri, string localName) { Uri = uri; LocalName = localName; }
        public string Uri { get; }
        public string LocalName { get; }
        public override string ToString() => string.IsNullOrEmpty(Uri) ? LocalName : "Q{" + Uri + "}" + LocalName;
    }

    public abstract class XdmItem
    {
        public abstract string StringValue { get; }
    }

    /// <summary>An atomic result of an XPath expression (string, number or boolean).</summary>
    public sealed class XdmAtomicValue : XdmItem
    {
        private readonly object value;
        internal XdmAtomicValue(object value) { this.value = value; }
        public override string StringValue => value switch
        {
            bool b => b ? "true" : "false",
            double d => XmlConvert.ToString(d),
            _ => value?.ToString() ?? string.Empty
        };
    }

    public sealed class XdmNode : XdmItem
    {
        internal XdmNode(XPathNavigator navigator) { Navigator = navigator.Clone(); }
        internal XPathNavigator Navigator { get; }
        public QName NodeName => Navigator.NodeType == XPathNodeType.Root ? null : new QName(Navigator.NamespaceURI, Navigator.LocalName);
        public override string StringValue => Navigator.Value;
        public string OuterXml => Navigator.OuterXml;
        public override string ToString() => OuterXml;
    }

    public sealed class DocumentBuilder
    {
        public Uri BaseUri { get; set; }
        public XdmNode Build(XmlReader reader) => new XdmNode(new XPathDocument(reader).CreateNavigator());
    }

    public sealed class XPathCompiler
    {
        private readonly Dictionary<string, string> namespaces = new Dictionary<string, string>();
        public void DeclareNamespace(string prefix, string uri) { namespaces[prefix] = uri; }

        public XPathExecutable Compile(string expression)
        {
            var manager = new XmlNamespaceManager(new NameTable());
            foreach (var entry in namespaces) manager.AddNamespace(entry.Key, entry.Value);
            XPathExpression compiled = XPathExpression.Compile(expression);
            compiled.SetContext(manager);
            return new XPathExecutable(compiled);
        }
    }

    public sealed class XPathExecutable
    {
        private readonly XPathExpression expression;
        internal XPathExecutable(XPathExpression expression) { this.expression = expression; }
        public XPathSelector Load() => new XPathSelector(expression.Clone());
    }

    public sealed class XPathSelector
    {
        private readonly XPathExpression expression;
        internal XPathSelector(XPathExpression expression) { this.expression = expression; }
        public XdmItem ContextItem { get; set; }

        private object Evaluate()
        {
            if (ContextItem is not XdmNode node) throw new InvalidOperationException("XPath context item is not a node.");
            return node.Navigator.Evaluate(expression);
        }

        /// <summary>XPath effective boolean value: non-empty node set, true, non-zero number, non-empty string.</summary>
        public bool EffectiveBooleanValue()
        {
            return Evaluate() switch
            {
                XPathNodeIterator nodes => nodes.MoveNext(),
                bool b => b,
                double d => d != 0 && !double.IsNaN(d),
                string s => s.Length > 0,
                _ => false
            };
        }

        /// <summary>First item of the result, or null for an empty node set.</summary>
        public XdmItem EvaluateSingle()
        {
            object value = Evaluate();
            if (value is XPathNodeIterator nodes)
                return nodes.MoveNext() ? new XdmNode(nodes.Current) : null;
            return new XdmAtomicValue(value);
        }
    }

    public sealed class XsltCompiler
    {
        public Uri BaseUri { get; set; }

        public XsltExecutable Compile(Uri stylesheet)
        {
            var transform = new XslCompiledTransform();
            transform.Load(stylesheet.IsAbsoluteUri ? stylesheet.AbsoluteUri : new Uri(BaseUri, stylesheet).AbsoluteUri,
                XsltSettings.Default, new XmlUrlResolver());
            return new XsltExecutable(transform);
        }
    }

    public sealed class XsltExecutable
    {
        private readonly XslCompiledTransform transform;
        internal XsltExecutable(XslCompiledTransform transform) { this.transform = transform; }
        public Xslt30Transformer Load30() => new Xslt30Transformer(transform);
    }

    public sealed class Xslt30Transformer
    {
        private readonly XslCompiledTransform transform;
        internal Xslt30Transformer(XslCompiledTransform transform) { this.transform = transform; }
        public XdmItem GlobalContextItem { get; set; }

        public void ApplyTemplates(XdmNode input, XmlDestination destination)
        {
            var result = new XmlDocument();
            using (XmlWriter writer = result.CreateNavigator().AppendChild())
            {
                transform.Transform(input.Navigator, null, writer);
            }
            destination.SetResult(result);
        }
    }

    public abstract class XmlDestination
    {
        internal abstract void SetResult(XmlDocument document);
    }

    public sealed class XdmDestination : XmlDestination
    {
        public XdmNode XdmNode { get; private set; }
        internal override void SetResult(XmlDocument document) { XdmNode = new XdmNode(document.CreateNavigator()); }
    }
}
