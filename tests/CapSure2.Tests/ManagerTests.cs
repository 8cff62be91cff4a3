using System.CodeDom.Compiler;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Reflection;
using CapSure2.Core;
using CapSure2.Core.Log;
using CapSure2.Core.Modules;
using Microsoft.CSharp;
using Xunit;

namespace CapSure2
{
    /// <summary>App.log of CapSure2.exe, for the managers compiled into the tests (Mono can't load the WPF App).</summary>
    internal static class App
    {
        public static void log(string msg) { }
    }
}

namespace CapSure2.Tests
{
    public class ManagerTests
    {
        private static void CompilePlugin(string dll, string kind, string name)
        {
            string src = "using CapSure2.Core; [System.ComponentModel.Composition.Export(typeof(" + kind + "))] public class P : " + kind +
                         " { public string Name { get { return \"" + name + "\"; } } public void Init(ICore core) { } }";
            CompilerParameters p = new CompilerParameters(new[] { typeof(IService).Assembly.Location, "System.ComponentModel.Composition.dll" }, dll);
            CompilerResults r = new CSharpCodeProvider().CompileAssemblyFromSource(p, src);
            Assert.Empty(r.Errors);
        }

        [Fact]
        public void ManagersLoadPluginsFromServicesAndModulesWithTheLoggingServiceFirst()
        {
            string dir = TestSupport.TempDir();
            CompilePlugin(Path.Combine(Directory.CreateDirectory(Path.Combine(dir, "Services")).FullName, "Probe.Service.dll"), "IService", "Probe.Service");
            CompilePlugin(Path.Combine(Directory.CreateDirectory(Path.Combine(dir, "Modules")).FullName, "Probe.Module.dll"), "IModule", "Probe.Module");

            // As App.InitCompositionContainer: the exe's own parts (here this assembly, holding LoggingService) first.
            AggregateCatalog catalog = new AggregateCatalog(new AssemblyCatalog(typeof(LoggingService).Assembly),
                new DirectoryCatalog(Path.Combine(dir, "Services")), new DirectoryCatalog(Path.Combine(dir, "Modules")));
            CompositionContainer container = new CompositionContainer(catalog);
            ServiceManager services = new ServiceManager();
            container.ComposeParts(services);
            services.InitServices(null);
            ModuleManager modules = new ModuleManager();
            container.ComposeParts(modules);
            modules.InitModules(null);

            IService[] imported = (IService[])typeof(ServiceManager).GetField("_services", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(services);
            Assert.IsType<LoggingService>(imported[0]);
            Assert.NotNull(services.GetServiceType<ILoggerManagerService>(eStdServices.Logging).GetLogger("Probe"));
            Assert.Equal("Probe.Service", services.GetService("Probe.Service").Name);
            Assert.Equal("Probe.Module", modules.GetModule("Probe.Module").Name);
            Assert.Null(modules.GetModule(eStdServices.DicomModule));
            container.Dispose();
        }
    }
}
