// Stand-in for the WinUI XAML compiler (XamlCompiler.exe), which cannot run off Windows.
// For each XAML file with an x:Class it emits what the real compiler's .g.i.cs/.g.cs hold: the partial class
// implementing IComponentConnector, a field per x:Name typed with the element's type, InitializeComponent()
// loading the XAML from its ms-appx URI, and Connect() subscribing each XAML event attribute to its handler,
// so that a missing element type, handler or a wrong signature fails the build. App.xaml also gets Program.Main.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;

namespace XamlStandIn
{
    [Generator]
    public sealed class Generator : IIncrementalGenerator
    {
        const string Presentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        const string Xaml = "http://schemas.microsoft.com/winfx/2006/xaml";
        static readonly string[] DefaultNamespaces =
        {
            "Microsoft.UI.Xaml.Controls", "Microsoft.UI.Xaml.Controls.Primitives", "Microsoft.UI.Xaml.Shapes",
            "Microsoft.UI.Xaml.Documents", "Microsoft.UI.Xaml.Media", "Microsoft.UI.Xaml.Media.Animation",
            "Microsoft.UI.Xaml.Media.Imaging", "Microsoft.UI.Xaml.Media.Media3D", "Microsoft.UI.Xaml",
            "Microsoft.UI.Xaml.Input", "Microsoft.UI.Xaml.Data", "Microsoft.UI.Xaml.Navigation",
            "Microsoft.UI.Xaml.Automation",
        };
        static readonly HashSet<string> Templates = new HashSet<string>
            { "DataTemplate", "ControlTemplate", "ItemsPanelTemplate", "HierarchicalDataTemplate" };
        static readonly DiagnosticDescriptor Missing = new DiagnosticDescriptor("XAML0001",
            "XAML type not found", "{0}: the type '{1}' is not found", "XAML", DiagnosticSeverity.Error, true);
        static readonly DiagnosticDescriptor Invalid = new DiagnosticDescriptor("XAML0002",
            "XAML file not readable", "{0}: {1}", "XAML", DiagnosticSeverity.Error, true);

        public void Initialize(IncrementalGeneratorInitializationContext context)
        {
            var files = context.AdditionalTextsProvider
                .Where(t => t.Path.EndsWith(".xaml", StringComparison.OrdinalIgnoreCase))
                .Combine(context.AnalyzerConfigOptionsProvider)
                .Select((p, ct) =>
                {
                    p.Right.GetOptions(p.Left).TryGetValue("build_metadata.AdditionalFiles.Link", out var link);
                    if (string.IsNullOrEmpty(link))
                    {
                        p.Right.GlobalOptions.TryGetValue("build_property.projectdir", out var dir);
                        link = dir != null && p.Left.Path.StartsWith(dir) ? p.Left.Path.Substring(dir.Length) : Path.GetFileName(p.Left.Path);
                    }
                    return (path: p.Left.Path, link: link.Replace('\\', '/'), text: p.Left.GetText(ct)?.ToString() ?? "");
                });
            context.RegisterSourceOutput(files.Combine(context.CompilationProvider), (spc, p) => Emit(spc, p.Left.path, p.Left.link, p.Left.text, p.Right));
        }

        static void Emit(SourceProductionContext spc, string path, string link, string text, Compilation compilation)
        {
            XDocument doc;
            try { doc = XDocument.Parse(text); }
            catch (Exception e) { spc.ReportDiagnostic(Diagnostic.Create(Invalid, Location.None, link, e.Message)); return; }
            var root = doc.Root;
            var cls = (string)root.Attribute(XName.Get("Class", Xaml));
            if (cls == null) return;
            var ignorable = new HashSet<string>(((string)root.Attribute(XName.Get("Ignorable", "http://schemas.openxmlformats.org/markup-compatibility/2006")) ?? "")
                .Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(prefix => root.GetNamespaceOfPrefix(prefix)?.NamespaceName ?? ""));
            ignorable.Add("http://schemas.openxmlformats.org/markup-compatibility/2006");

            var fields = new List<(string name, string type, string modifier)>();
            var connects = new List<(string type, List<(string ev, string handler)> events)>();

            INamedTypeSymbol Resolve(XElement e)
            {
                var ns = e.Name.NamespaceName;
                var name = e.Name.LocalName;
                IEnumerable<string> candidates;
                if (ns == Presentation) candidates = DefaultNamespaces.Select(n => n + "." + name);
                else if (ns.StartsWith("using:")) candidates = new[] { ns.Substring(6) + "." + name };
                else if (ns.StartsWith("clr-namespace:")) candidates = new[] { ns.Substring(14).Split(';')[0] + "." + name };
                else candidates = new string[0];
                foreach (var c in candidates)
                {
                    var t = compilation.GetTypeByMetadataName(c) ?? compilation.GetTypeByMetadataName(c + "Extension");
                    if (t != null) return t;
                }
                spc.ReportDiagnostic(Diagnostic.Create(Missing, Location.Create(path, default, default), link, (e.GetPrefixOfNamespace(e.Name.Namespace) ?? "") + ":" + name));
                return null;
            }

            INamedTypeSymbol rootType = null;
            void Walk(XElement e, bool inTemplate, bool isRoot)
            {
                var ns = e.Name.NamespaceName;
                if (ignorable.Contains(ns)) return;
                var isProperty = e.Name.LocalName.Contains(".");
                if (!isProperty && ns != Xaml)
                {
                    var type = Resolve(e);
                    if (isRoot) rootType = type;
                    if (type != null)
                    {
                        var typeName = type.ToDisplayString(SymbolDisplayFormat.FullyQualifiedFormat);
                        var name = (string)e.Attribute(XName.Get("Name", Xaml)) ?? (string)e.Attribute("Name");
                        if (name != null && !inTemplate && !isRoot)
                            fields.Add((name, typeName, ((string)e.Attribute(XName.Get("FieldModifier", Xaml)) ?? "private").ToLowerInvariant()));
                        var events = new List<(string, string)>();
                        foreach (var a in e.Attributes().Where(a => a.Name.Namespace == XNamespace.None && !a.Value.StartsWith("{")))
                            if (FindEvent(type, a.Name.LocalName)) events.Add((a.Name.LocalName, a.Value));
                        if (events.Count > 0) connects.Add((typeName, events));
                    }
                    inTemplate |= Templates.Contains(e.Name.LocalName);
                }
                foreach (var child in e.Elements()) Walk(child, inTemplate, false);
            }
            Walk(root, false, true);

            var dot = cls.LastIndexOf('.');
            var ns0 = dot > 0 ? cls.Substring(0, dot) : null;
            var name0 = cls.Substring(dot + 1);
            var isApp = rootType?.ToDisplayString() == "Microsoft.UI.Xaml.Application";
            var isWindow = rootType?.ToDisplayString() == "Microsoft.UI.Xaml.Window";
            var sb = new StringBuilder();
            sb.AppendLine("// <auto-generated>XamlStandIn: " + link + "</auto-generated>").AppendLine("#pragma warning disable");
            if (ns0 != null) sb.AppendLine("namespace " + ns0).AppendLine("{");
            sb.Append("    partial class ").Append(name0);
            sb.Append(rootType != null ? " : " + rootType.ToDisplayString(SymbolDisplayFormat.FullyQualifiedFormat) + ", " : " : ");
            sb.AppendLine("global::Microsoft.UI.Xaml.Markup.IComponentConnector").AppendLine("    {");
            foreach (var f in fields) sb.AppendLine($"        {f.modifier} {f.type} {f.name};");
            sb.AppendLine("        private bool _contentLoaded;");
            sb.AppendLine("        public void InitializeComponent()").AppendLine("        {");
            sb.AppendLine("            if (_contentLoaded) return;").AppendLine("            _contentLoaded = true;");
            sb.AppendLine($"            global::Microsoft.UI.Xaml.Application.LoadComponent(this, new global::System.Uri(\"ms-appx:///{link}\"), global::Microsoft.UI.Xaml.Controls.Primitives.ComponentResourceLocation.Application);");
            if (fields.Count > 0)
            {
                sb.AppendLine(isWindow ? "            var scope = this.Content as global::Microsoft.UI.Xaml.FrameworkElement;" : "            var scope = this;");
                foreach (var f in fields) sb.AppendLine($"            {f.name} = ({f.type})scope?.FindName(\"{f.name}\");");
            }
            sb.AppendLine("        }");
            sb.AppendLine("        void global::Microsoft.UI.Xaml.Markup.IComponentConnector.Connect(int connectionId, object target)").AppendLine("        {");
            sb.AppendLine("            switch (connectionId)").AppendLine("            {");
            for (var i = 0; i < connects.Count; i++)
            {
                sb.AppendLine($"                case {i + 1}:").AppendLine("                {");
                sb.AppendLine($"                    var element = ({connects[i].type})target;");
                foreach (var ev in connects[i].events) sb.AppendLine($"                    element.{ev.ev} += this.{ev.handler};");
                sb.AppendLine("                    break;").AppendLine("                }");
            }
            sb.AppendLine("            }").AppendLine("        }");
            sb.AppendLine("        global::Microsoft.UI.Xaml.Markup.IComponentConnector global::Microsoft.UI.Xaml.Markup.IComponentConnector.GetBindingConnector(int connectionId, object target) => null;");
            if (isApp)
            {
                sb.AppendLine("        [global::System.STAThread]").AppendLine("        static void Main(string[] args)").AppendLine("        {");
                sb.AppendLine("            global::WinRT.ComWrappersSupport.InitializeComWrappers();");
                sb.AppendLine("            global::Microsoft.UI.Xaml.Application.Start(p =>").AppendLine("            {");
                sb.AppendLine("                var context = new global::Microsoft.UI.Dispatching.DispatcherQueueSynchronizationContext(global::Microsoft.UI.Dispatching.DispatcherQueue.GetForCurrentThread());");
                sb.AppendLine("                global::System.Threading.SynchronizationContext.SetSynchronizationContext(context);");
                sb.AppendLine($"                new {name0}();").AppendLine("            });").AppendLine("        }");
            }
            sb.AppendLine("    }");
            if (ns0 != null) sb.AppendLine("}");
            spc.AddSource(link.Replace('/', '_').Replace(' ', '_') + ".g.cs", SourceText.From(sb.ToString(), Encoding.UTF8));
        }

        static bool FindEvent(INamedTypeSymbol type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
                if (t.GetMembers(name).OfType<IEventSymbol>().Any()) return true;
            return false;
        }
    }
}
