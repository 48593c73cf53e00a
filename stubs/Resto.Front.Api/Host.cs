// Stand-in for the POS host program: loads one plug-in, waits for Enter, then disposes it.
// The host's licence check is not rebuilt here.
using System;
using System.Linq;
using System.Reflection;

namespace Resto.Front.Api
{
    public static class Host
    {
        /// <summary>
        /// Arguments: plug-in assembly path, terminal name, restaurant name, department code.
        /// Without a restaurant name the host has no restaurant.
        /// </summary>
        public static void Main(string[] args)
        {
            PluginContext.Log = new ConsoleLog();
            PluginContext.Operations = new Operations
            {
                Terminal = new Terminal { Name = args.ElementAtOrDefault(1) },
                Restaurant = args.Length > 2 ? new Restaurant { Name = args[2], DepartmentCode = args.ElementAtOrDefault(3) } : null,
            };

            var pluginType = Assembly.LoadFrom(args[0]).GetExportedTypes()
                .First(type => typeof(IFrontPlugin).IsAssignableFrom(type) && !type.IsAbstract);
            using ((IFrontPlugin)Activator.CreateInstance(pluginType))
            {
                Console.ReadLine();
            }
        }

        private sealed class ConsoleLog : ILog
        {
            public void Info(string message) => Console.WriteLine($"INFO {message}");

            public void Warn(string message) => Console.WriteLine($"WARN {message}");

            public void Error(string message) => Console.WriteLine($"ERROR {message}");

            public void Error(string message, Exception exception) => Error(message + Environment.NewLine + exception);
        }

        private sealed class Operations : IOperationService
        {
            public ITerminal Terminal { get; set; }

            public IRestaurant Restaurant { get; set; }

            public ITerminal GetHostTerminal() => Terminal;

            public IRestaurant GetHostRestaurant() => Restaurant;
        }

        private sealed class Terminal : ITerminal
        {
            public Guid Id { get; } = Guid.NewGuid();

            public string Name { get; set; }
        }

        private sealed class Restaurant : IRestaurant
        {
            public string Name { get; set; }

            public string DepartmentCode { get; set; }
        }
    }
}
