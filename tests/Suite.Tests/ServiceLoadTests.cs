/*
 * Compiles three small plug-in assemblies into a temporary folder and checks MyServiceLoad.Invoke
 * against them. A working service must receive the command, the data element and its own folder as
 * RPath, and each failure must surface as an Exception with an exact message. Plugin wraps the
 * source in a namespace named after the class, which puts the class <name>.<name> inside
 * Svc_<name>.DLL. The file prefix and the class name go to Invoke as separate arguments.
 */
using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Xml;
using Library;
using Microsoft.CSharp;
using Xunit;

namespace Suite.Tests
{
    /// <summary>MyServiceLoad (007): a background service loaded by file and class name.</summary>
    public class ServiceLoadTests
    {
        // Builds <dir>Svc_<name>.DLL holding the class <name>.<name> from the given source.
        static void Plugin(string dir, string name, string source)
        {
            CompilerParameters p = new CompilerParameters();
            p.OutputAssembly = dir + "Svc_" + name + ".DLL";
            // Plug-ins derive from MyService, so they compile against its assembly; System.Xml.dll
            // is added because the Service signature uses XmlDocument and XmlElement.
            p.ReferencedAssemblies.Add(typeof(MyService).Assembly.Location);
            p.ReferencedAssemblies.Add("System.Xml.dll");
            CompilerResults r = new CSharpCodeProvider().CompileAssemblyFromSource(p,
                "using System; using System.Xml; namespace " + name + " { " + source + " }");
            // The first compiler error becomes the failure message, so a broken source string is
            // easy to spot.
            Assert.False(r.Errors.HasErrors, r.Errors.Count > 0 ? r.Errors[0].ToString() : "");
        }

        [Fact]
        public void ServiceRunsAndLoadErrorsAreReported()
        {
            // The trailing separator is needed because Plugin and the expected messages join paths
            // by concatenation, e.g. dir + "Svc_" + "Echo" + ".DLL".
            string dir = ProgramFolder.TempDir() + Path.DirectorySeparatorChar;
            Plugin(dir, "Echo", @"public class Echo : Library.MyService {
                public override XmlDocument Service(string Command, XmlElement TheData) {
                    XmlDocument d = new XmlDocument();
                    d.LoadXml(""<Reply/>"");
                    d.DocumentElement.SetAttribute(""Command"", Command);
                    d.DocumentElement.SetAttribute(""Data"", TheData.InnerText);
                    d.DocumentElement.SetAttribute(""RPath"", RPath);
                    return d;
                } }");
            Plugin(dir, "Boom", @"public class Boom : Library.MyService {
                public Boom() { Comment = ""Boom service""; VNum = ""1.2""; }
                public override XmlDocument Service(string Command, XmlElement TheData) {
                    throw new InvalidOperationException(""no "" + Command); } }");
            // Plain has the fields a service carries but no MyService base, so its file loads and
            // the class is still refused.
            Plugin(dir, "Plain", "public class Plain { public string VNum, Comment, RPath; }");

            XmlDocument data = new XmlDocument();
            data.LoadXml("<Data>hello</Data>");
            XmlDocument reply = MyServiceLoad.Invoke(dir, "Svc_", "Echo", "Run", data.DocumentElement);
            Assert.Equal("Run", reply.DocumentElement.GetAttribute("Command"));
            Assert.Equal("hello", reply.DocumentElement.GetAttribute("Data"));
            // RPath must equal the folder exactly as it was passed, trailing separator included.
            Assert.Equal(dir, reply.DocumentElement.GetAttribute("RPath"));

            Exception x = Assert.Throws<Exception>(() => MyServiceLoad.Invoke(dir, "Svc_", "Missing", "Run", null));
            Assert.Equal("MyServiceLoad.Invoke - Cannot load file \"" + dir + "Svc_Missing.DLL\"", x.Message);
            x = Assert.Throws<Exception>(() => MyServiceLoad.Invoke(dir, "Svc_", "Plain", "Run", null));
            Assert.Equal("MyServiceLoad.Invoke - Class \"Plain\" was not derived from Library.MyService", x.Message);
            x = Assert.Throws<Exception>(() => MyServiceLoad.Invoke(dir, "Svc_", "Boom", "Stop", null));
            // The values that Boom's constructor sets for Comment and VNum appear in parentheses,
            // and the thrown text appears in braces.
            Assert.Equal("MyServiceLoad.Invoke - Error in class \"Boom\" (Boom service Version 1.2) - {no Stop}", x.Message);
        }
    }
}
