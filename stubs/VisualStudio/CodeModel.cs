// Stand-in for Visual Studio's C# code model: EnvDTE CodeModel, FileCodeModel2, CodeElements, CodeNamespace,
// CodeClass, CodeStruct, CodeProperty, CodeFunction, CodeVariable, CodeAttribute(Argument), CodeImport,
// TextPoint and EditPoint. The project's C# files are parsed with Roslyn. An element is its kind and name
// below its parent and finds its declarations afresh at each call, so it stays the same object across edits
// and across the files of a project (a namespace or partial class declared in several files is one element).
// Edits write C# text into the file at once, as VsDocument does; the next call parses the file again.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EnvDTE;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace VisualStudio
{
    static class CSharpFiles
    {
        static readonly Dictionary<string, SyntaxTree> S_Trees = new Dictionary<string, SyntaxTree>();

        /// <summary>The file's syntax, parsed again when its text has changed.</summary>
        internal static SyntaxNode Root(string path)
        {
            string text = File.ReadAllText(path);
            SyntaxTree tree;
            if (!S_Trees.TryGetValue(path, out tree) || tree.GetText().ToString() != text)
                S_Trees[path] = tree = CSharpSyntaxTree.ParseText(text, path: path);
            return tree.GetRoot();
        }

        internal static void Replace(string path, int start, int end, string text)
        {
            string old = File.ReadAllText(path);
            File.WriteAllText(path, old.Substring(0, start) + text + old.Substring(end));
        }

        internal static int LineStart(string text, int position) { return position == 0 ? 0 : text.LastIndexOf('\n', position - 1) + 1; }

        internal static int LineAfter(string text, int position)
        {
            int i = text.IndexOf('\n', position);
            return i < 0 ? text.Length : i + 1;
        }
    }

    [Automation(typeof(CodeElement))]
    public class VsCodeElement
    {
        readonly Dictionary<string, VsCodeElement> m_children = new Dictionary<string, VsCodeElement>();
        VsCodeElement m_parent;
        string m_name, m_fullName;

        public vsCMElement Kind { get; private set; }
        public vsCMInfoLocation InfoLocation { get { return Project != null ? vsCMInfoLocation.vsCMInfoLocationProject : vsCMInfoLocation.vsCMInfoLocationExternal; } }
        public VsCodeElements Children { get { return Elements(n => !(n is AttributeSyntax)); } }
        public VsCodeElements Members { get { return Children; } }
        public VsCodeElements Attributes { get { return Elements(n => n is AttributeSyntax); } }
        public VsCodeElement Getter { get { return Child(vsCMElement.vsCMElementFunction, "get"); } }
        public VsCodeElement Setter { get { return Child(vsCMElement.vsCMElementFunction, "set"); } }
        public VsTextPoint StartPoint { get { return new VsTextPoint(Node.SyntaxTree.FilePath, Node.Span.Start); } }
        public VsTextPoint EndPoint { get { return new VsTextPoint(Node.SyntaxTree.FilePath, Node.Span.End); } }
        public string Namespace { get { return m_name; } }
        /// <summary>An attribute argument's expression; an attribute's arguments as written.</summary>
        public string Value
        {
            get { return Node is AttributeSyntax ? ((AttributeSyntax)Node).ArgumentList?.Arguments.ToString() ?? "" : ((AttributeArgumentSyntax)Node).Expression.ToString(); }
        }

        public string Name
        {
            get { return m_name; }
            set
            {
                // In this stub only a namespace can be renamed: for any other element the cast
                // throws, while Visual Studio's Name setter also renames classes, members and
                // other elements.
                SyntaxNode n = ((NamespaceDeclarationSyntax)Node).Name;
                CSharpFiles.Replace(n.SyntaxTree.FilePath, n.SpanStart, n.Span.End, value);
                m_parent.m_children.Remove(Kind + "/" + m_name);
                m_parent.m_children[Kind + "/" + value] = this;
                m_name = value;
            }
        }

        public string FullName
        {
            get { return m_fullName ?? (m_parent is VsCodeNamespace || m_parent is VsCodeClass ? m_parent.FullName + "." : "") + m_name; }
        }

        /// <summary>The class's base types: the project's own class of that name, else an outside class.</summary>
        public VsCodeElements Bases
        {
            get
            {
                // Every type in the base list is returned here, interfaces included, and a class
                // with no base list gives an empty list; Visual Studio gives interfaces under
                // ImplementedInterfaces instead, and gives System.Object as the base of such a
                // class.
                return new VsCodeElements(Nodes.OfType<TypeDeclarationSyntax>().Where(t => t.BaseList != null).SelectMany(t => t.BaseList.Types).Select(b =>
                {
                    string full = b.Type.ToString().Split('<')[0].Trim(), name = full.Substring(full.LastIndexOf('.') + 1);
                    List<VsCodeElement> types = Project.CodeModel.Types.ToList();
                    return types.FirstOrDefault(c => c.FullName == full) ?? types.FirstOrDefault(c => c.Name == name)
                        ?? new VsCodeClass { Kind = vsCMElement.vsCMElementClass, m_name = name, m_fullName = full };
                }).ToList());
            }
        }

        public object InitExpression
        {
            set
            {
                VariableDeclaratorSyntax v = (VariableDeclaratorSyntax)Node;
                if (v.Initializer != null) CSharpFiles.Replace(v.SyntaxTree.FilePath, v.Initializer.Value.SpanStart, v.Initializer.Value.Span.End, value.ToString());
                else CSharpFiles.Replace(v.SyntaxTree.FilePath, v.Identifier.Span.End, v.Identifier.Span.End, " = " + value);
            }
        }

        public VsCodeElement AddNamespace(string Name, object Position)
        {
            // Position is ignored in this stub: the namespace is always added at the end of the
            // element, -1 being passed on, whereas Visual Studio places it by Position.
            return AddMember(vsCMElement.vsCMElementNamespace, Name, -1, "namespace " + Name, "{", "}");
        }

        public VsCodeElement AddImport(string Name, object Position, string Alias)
        {
            // Position is ignored in this stub, unlike in Visual Studio: in a file the directive
            // goes after the last using directive, or at offset 0 when there is none.
            return AddMember(vsCMElement.vsCMElementImportStmt, Name, 0, "using " + (string.IsNullOrEmpty(Alias) ? "" : Alias + " = ") + Name + ";");
        }

        public VsCodeElement AddClass(string Name, object Position, object Bases, object ImplementedInterfaces, vsCMAccess Access)
        {
            return AddType("class ", vsCMElement.vsCMElementClass, Name, Position, Bases, ImplementedInterfaces, Access);
        }

        public VsCodeElement AddStruct(string Name, object Position, object Bases, object ImplementedInterfaces, vsCMAccess Access)
        {
            return AddType("struct ", vsCMElement.vsCMElementStruct, Name, Position, Bases, ImplementedInterfaces, Access);
        }

        /// <summary>Fails, as Visual Studio does, when a member of that name exists.</summary>
        public VsCodeElement AddVariable(string Name, object Type, object Position, vsCMAccess Access, object Location)
        {
            if (Children.List.Any(c => c.Name == Name)) throw new ArgumentException("The name '" + Name + "' is already in use.");
            return AddMember(vsCMElement.vsCMElementVariable, Name, Position, AccessText(Access) + Type + " " + Name + ";");
        }

        /// <summary>A property whose getter returns the type's default and whose setter is empty.</summary>
        public VsCodeElement AddProperty(string GetterName, string PutterName, object Type, object Position, vsCMAccess Access, object Location)
        {
            string name = string.IsNullOrEmpty(GetterName) ? PutterName : GetterName;
            List<string> lines = new List<string> { AccessText(Access) + Type + " " + name, "{" };
            if (!string.IsNullOrEmpty(GetterName)) lines.AddRange(new[] { "    get", "    {", "        return default(" + Type + ");", "    }" });
            if (!string.IsNullOrEmpty(PutterName)) lines.AddRange(new[] { "    set", "    {", "    }" });
            lines.Add("}");
            return AddMember(vsCMElement.vsCMElementProperty, name, Position, lines.ToArray());
        }

        /// <summary>An attribute line above the declaration: first, or after the others for position -1.</summary>
        public VsCodeElement AddAttribute(string Name, string Value, object Position)
        {
            MemberDeclarationSyntax n = (MemberDeclarationSyntax)Node;
            string text = n.SyntaxTree.GetText().ToString();
            int at = Position is int && (int)Position == -1 && n.AttributeLists.Any() ? CSharpFiles.LineAfter(text, n.AttributeLists.Last().Span.End) : CSharpFiles.LineStart(text, n.SpanStart);
            string indent = text.Substring(CSharpFiles.LineStart(text, n.SpanStart), n.SpanStart - CSharpFiles.LineStart(text, n.SpanStart));
            CSharpFiles.Replace(n.SyntaxTree.FilePath, at, at, indent + "[" + Name + (string.IsNullOrEmpty(Value) ? "" : "(" + Value + ")") + "]" + NewLine(text));
            return Child(vsCMElement.vsCMElementAttribute, Name);
        }

        /// <summary>Deletes an attribute, with its brackets and line when it stands alone in them.</summary>
        public void Delete()
        {
            SyntaxNode n = Node.Parent.ChildNodes().OfType<AttributeSyntax>().Count() == 1 ? Node.Parent : Node;
            string text = n.SyntaxTree.GetText().ToString();
            int start = CSharpFiles.LineStart(text, n.SpanStart);
            if (text.Substring(start, n.SpanStart - start).Trim() != "") start = n.SpanStart;
            CSharpFiles.Replace(n.SyntaxTree.FilePath, start, n.FullSpan.End, "");
        }

        public void Remove(object Element)
        {
            SyntaxNode n = ((VsCodeElement)Element).Node;
            CSharpFiles.Replace(n.SyntaxTree.FilePath, n.FullSpan.Start, n.FullSpan.End, "");
        }

        internal virtual VsProject Project { get { return m_parent == null ? null : m_parent.Project; } }

        /// <summary>The declarations of this element, in all the files it is declared in.</summary>
        internal virtual IEnumerable<SyntaxNode> Nodes
        {
            get { return m_parent == null ? Enumerable.Empty<SyntaxNode>() : m_parent.Nodes.SelectMany(Parts).Where(n => KindOf(n) == Kind && NameOf(n) == m_name); }
        }

        SyntaxNode Node { get { return Nodes.First(); } }

        /// <summary>The classes and structs here and below.</summary>
        internal IEnumerable<VsCodeElement> Types
        {
            // Only classes and structs are gathered here, so CodeTypeFromFullName and Bases never
            // find an interface, enum or delegate of the project, while Visual Studio's code model
            // finds them as types.
            get { return Children.List.Where(c => c is VsCodeNamespace || c is VsCodeClass).SelectMany(c => (c is VsCodeClass ? new[] { c } : new VsCodeElement[0]).Concat(c.Types)); }
        }

        VsCodeElements Elements(Func<SyntaxNode, bool> which)
        {
            return new VsCodeElements(Nodes.SelectMany(Parts).Where(which).Select(n => Child(KindOf(n), NameOf(n))).Distinct().ToList());
        }

        VsCodeElement Child(vsCMElement kind, string name)
        {
            VsCodeElement e;
            if (!m_children.TryGetValue(kind + "/" + name, out e))
            {
                switch (kind)
                {
                    case vsCMElement.vsCMElementNamespace: e = new VsCodeNamespace(); break;
                    case vsCMElement.vsCMElementClass: e = new VsCodeClass(); break;
                    case vsCMElement.vsCMElementStruct: e = new VsCodeStruct(); break;
                    case vsCMElement.vsCMElementProperty: e = new VsCodeProperty(); break;
                    case vsCMElement.vsCMElementFunction: e = new VsCodeFunction(); break;
                    case vsCMElement.vsCMElementVariable: e = new VsCodeVariable(); break;
                    case vsCMElement.vsCMElementAttribute: e = new VsCodeAttribute(); break;
                    case vsCMElement.vsCMElementImportStmt: e = new VsCodeImport(); break;
                    case vsCMElement.vsCMElementOther: e = new VsCodeAttributeArgument(); break;
                    default: e = new VsCodeElement(); break;
                }
                e.m_parent = this;
                e.Kind = kind;
                e.m_name = name;
                m_children[kind + "/" + name] = e;
            }
            return e;
        }

        VsCodeElement AddType(string keyword, vsCMElement kind, string name, object position, object bases, object interfaces, vsCMAccess access)
        {
            string list = string.Join(", ", new[] { bases, interfaces }.OfType<string>());
            return AddMember(kind, name, position, AccessText(access) + keyword + name + (list.Length == 0 ? "" : " : " + list), "{", "}");
        }

        /// <summary>
        /// Writes the lines into this element's body: at its start for position 0 or null, at its end for -1,
        /// or after the given member. A file takes imports after its imports and namespaces at its end.
        /// </summary>
        VsCodeElement AddMember(vsCMElement kind, string name, object position, params string[] lines)
        {
            SyntaxNode n = Node;
            string text = n.SyntaxTree.GetText().ToString(), indent = "";
            int at;
            CompilationUnitSyntax unit = n as CompilationUnitSyntax;
            if (unit != null)
                at = kind == vsCMElement.vsCMElementImportStmt ? (unit.Usings.Any() ? CSharpFiles.LineAfter(text, unit.Usings.Last().Span.End) : 0) : text.Length;
            else
            {
                indent = text.Substring(CSharpFiles.LineStart(text, n.SpanStart), n.SpanStart - CSharpFiles.LineStart(text, n.SpanStart)) + "    ";
                VsCodeElement after = position as VsCodeElement ?? (position is int && (int)position > 0 ? Children.List[(int)position - 1] : null);
                if (after != null) at = CSharpFiles.LineAfter(text, after.Node.Span.End);
                else if (position is int && (int)position == -1) at = CSharpFiles.LineStart(text, n.ChildTokens().Last(t => t.IsKind(SyntaxKind.CloseBraceToken)).SpanStart);
                else at = CSharpFiles.LineAfter(text, n.ChildTokens().First(t => t.IsKind(SyntaxKind.OpenBraceToken)).Span.End);
            }
            string nl = NewLine(text);
            string code = (at == text.Length && at > 0 && text[at - 1] != '\n' ? nl : "") + string.Concat(lines.Select(l => indent + l + nl));
            CSharpFiles.Replace(n.SyntaxTree.FilePath, at, at, code);
            return Child(kind, name);
        }

        static string NewLine(string text) { return text.Contains("\r\n") ? "\r\n" : "\n"; }

        static string AccessText(vsCMAccess access)
        {
            return access == vsCMAccess.vsCMAccessPublic ? "public " : access == vsCMAccess.vsCMAccessPrivate ? "private " : access == vsCMAccess.vsCMAccessProject ? "internal " : "";
        }

        /// <summary>The declarations, attributes, attribute arguments and accessors a declaration holds.</summary>
        static IEnumerable<SyntaxNode> Parts(SyntaxNode n)
        {
            if (n is CompilationUnitSyntax) return ((CompilationUnitSyntax)n).Usings.Cast<SyntaxNode>().Concat(((CompilationUnitSyntax)n).Members);
            if (n is NamespaceDeclarationSyntax) return ((NamespaceDeclarationSyntax)n).Usings.Cast<SyntaxNode>().Concat(((NamespaceDeclarationSyntax)n).Members);
            if (n is AttributeSyntax) return ((AttributeSyntax)n).ArgumentList == null ? Enumerable.Empty<SyntaxNode>() : ((AttributeSyntax)n).ArgumentList.Arguments;
            IEnumerable<SyntaxNode> parts = n is MemberDeclarationSyntax ? ((MemberDeclarationSyntax)n).AttributeLists.SelectMany(l => l.Attributes) : Enumerable.Empty<SyntaxNode>();
            // An enum declaration is not a TypeDeclarationSyntax, so an enum's members are not
            // listed in this stub, whereas Visual Studio lists them as variables of the enum.
            if (n is TypeDeclarationSyntax)
                parts = parts.Concat(((TypeDeclarationSyntax)n).Members.SelectMany(m => m is BaseFieldDeclarationSyntax ? ((BaseFieldDeclarationSyntax)m).Declaration.Variables : new[] { m }.Cast<SyntaxNode>()));
            if (n is BasePropertyDeclarationSyntax && ((BasePropertyDeclarationSyntax)n).AccessorList != null)
                parts = parts.Concat(((BasePropertyDeclarationSyntax)n).AccessorList.Accessors);
            return parts;
        }

        static vsCMElement KindOf(SyntaxNode n)
        {
            switch (n.Kind())
            {
                case SyntaxKind.UsingDirective: return vsCMElement.vsCMElementImportStmt;
                case SyntaxKind.NamespaceDeclaration: return vsCMElement.vsCMElementNamespace;
                case SyntaxKind.ClassDeclaration: return vsCMElement.vsCMElementClass;
                case SyntaxKind.StructDeclaration: return vsCMElement.vsCMElementStruct;
                case SyntaxKind.InterfaceDeclaration: return vsCMElement.vsCMElementInterface;
                case SyntaxKind.EnumDeclaration: return vsCMElement.vsCMElementEnum;
                case SyntaxKind.DelegateDeclaration: return vsCMElement.vsCMElementDelegate;
                case SyntaxKind.EventDeclaration: return vsCMElement.vsCMElementEvent;
                case SyntaxKind.PropertyDeclaration: case SyntaxKind.IndexerDeclaration: return vsCMElement.vsCMElementProperty;
                // A field declared with the event keyword also ends up here, as a variable,
                // because its declarators are variable declarators; Visual Studio gives such a
                // field as an event.
                case SyntaxKind.VariableDeclarator: return vsCMElement.vsCMElementVariable;
                case SyntaxKind.Attribute: return vsCMElement.vsCMElementAttribute;
                case SyntaxKind.AttributeArgument: return vsCMElement.vsCMElementOther;
                default: return vsCMElement.vsCMElementFunction;
            }
        }

        static string NameOf(SyntaxNode n)
        {
            if (n is UsingDirectiveSyntax) return ((UsingDirectiveSyntax)n).Name.ToString();
            if (n is NamespaceDeclarationSyntax) return ((NamespaceDeclarationSyntax)n).Name.ToString();
            if (n is AttributeSyntax) return ((AttributeSyntax)n).Name.ToString();
            if (n is AccessorDeclarationSyntax) return ((AccessorDeclarationSyntax)n).Keyword.Text;
            if (n is AttributeArgumentSyntax)
            {
                AttributeArgumentSyntax a = (AttributeArgumentSyntax)n;
                return a.NameEquals != null ? a.NameEquals.Name.Identifier.Text : a.NameColon != null ? a.NameColon.Name.Identifier.Text : "";
            }
            SyntaxToken name = n.ChildTokens().FirstOrDefault(t => t.IsKind(SyntaxKind.IdentifierToken));
            return name.IsKind(SyntaxKind.IdentifierToken) ? name.Text : n.Kind().ToString();
        }
    }

    [Automation(typeof(CodeNamespace), typeof(CodeElement))]
    public class VsCodeNamespace : VsCodeElement { }

    [Automation(typeof(CodeClass), typeof(CodeType), typeof(CodeElement))]
    public class VsCodeClass : VsCodeElement { }

    [Automation(typeof(CodeStruct), typeof(CodeType), typeof(CodeElement))]
    public class VsCodeStruct : VsCodeClass { }

    [Automation(typeof(CodeProperty), typeof(CodeElement))]
    public class VsCodeProperty : VsCodeElement { }

    [Automation(typeof(CodeFunction), typeof(CodeElement))]
    public class VsCodeFunction : VsCodeElement { }

    [Automation(typeof(CodeVariable), typeof(CodeElement))]
    public class VsCodeVariable : VsCodeElement { }

    [Automation(typeof(CodeAttribute), typeof(CodeElement))]
    public class VsCodeAttribute : VsCodeElement { }

    [Automation(typeof(EnvDTE80.CodeAttributeArgument), typeof(CodeElement))]
    public class VsCodeAttributeArgument : VsCodeElement { }

    [Automation(typeof(EnvDTE80.CodeImport), typeof(CodeElement))]
    public class VsCodeImport : VsCodeElement { }

    /// <summary>The code model of a project: every C# file below its folder but bin and obj.</summary>
    [Automation(typeof(EnvDTE.CodeModel))]
    public class VsCodeModel : VsCodeElement
    {
        readonly VsProject m_project;
        public VsCodeModel(VsProject project) { m_project = project; }

        public VsCodeElements CodeElements { get { return Children; } }

        /// <summary>The project's class or struct of that full name, null when there is none.</summary>
        public VsCodeElement CodeTypeFromFullName(string Name) { return Types.FirstOrDefault(t => t.FullName == Name); }

        internal override VsProject Project { get { return m_project; } }

        internal override IEnumerable<SyntaxNode> Nodes
        {
            get
            {
                return Directory.GetFiles(m_project.Folder, "*.cs", SearchOption.AllDirectories)
                    .Where(f => new[] { "bin", "obj" }.All(d => !f.Substring(m_project.Folder.Length + 1).StartsWith(d + Path.DirectorySeparatorChar)))
                    .Select(CSharpFiles.Root);
            }
        }
    }

    [Automation(typeof(EnvDTE80.FileCodeModel2), typeof(FileCodeModel))]
    public class VsFileCodeModel : VsCodeElement
    {
        public VsFileCodeModel(VsProjectItem item) { Parent = item; }

        public VsProjectItem Parent { get; private set; }
        public VsCodeElements CodeElements { get { return Children; } }
        internal override VsProject Project { get { return Parent.ContainingProject; } }
        internal override IEnumerable<SyntaxNode> Nodes { get { return new[] { CSharpFiles.Root(Parent.DiskPath) }; } }
    }

    [Automation(typeof(CodeElements))]
    public class VsCodeElements
    {
        internal readonly List<VsCodeElement> List;
        public VsCodeElements(List<VsCodeElement> list) { List = list; }

        public int Count { get { return List.Count; } }

        /// <summary>By 1-based index or by name; a missing one throws.</summary>
        public VsCodeElement Item(object index)
        {
            VsCodeElement e = index is int ? List.ElementAtOrDefault((int)index - 1) : List.FirstOrDefault(c => c.Name == (string)index);
            if (e == null) throw new ArgumentException("The parameter is incorrect: no element '" + index + "'.");
            return e;
        }

        public IEnumerator GetEnumerator() { return Dispatch.Each(List).GetEnumerator(); }
    }

    /// <summary>A place in a file; as an edit point it edits the file there.</summary>
    [Automation(typeof(EditPoint), typeof(TextPoint))]
    public class VsTextPoint
    {
        readonly string m_path;
        int m_offset;

        public VsTextPoint(string path, int offset)
        {
            m_path = path;
            m_offset = offset;
        }

        public VsTextPoint CreateEditPoint() { return new VsTextPoint(m_path, m_offset); }

        public int LineLength
        {
            get
            {
                string text = File.ReadAllText(m_path);
                int start = CSharpFiles.LineStart(text, m_offset), end = CSharpFiles.LineAfter(text, m_offset);
                return text.Substring(start, end - start).TrimEnd('\r', '\n').Length;
            }
        }

        public void Insert(string Text)
        {
            CSharpFiles.Replace(m_path, m_offset, m_offset, Text);
            m_offset += Text.Length;
        }

        public void Delete(object PointOrCount) { ReplaceText(PointOrCount, "", 0); }

        /// <summary>Replaces the text up to a point or over a count of characters; formatting is not done.</summary>
        public void ReplaceText(object PointOrCount, string Text, int Flags)
        {
            int end = PointOrCount is VsTextPoint ? ((VsTextPoint)PointOrCount).m_offset : m_offset + (int)PointOrCount, start = Math.Min(m_offset, end);
            CSharpFiles.Replace(m_path, start, Math.Max(m_offset, end), Text);
            m_offset = start;
        }
    }
}
