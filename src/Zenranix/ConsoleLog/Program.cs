/*
 * Starts the application: registers dialog handlers and the dependency container, creates an Eto
 * application for the detected platform, applies three styling layers and runs MainWindow until it
 * closes.
 */
using System;
using Eto;
using Eto.Forms;
using Zenranix.Modeler.UIFramework.Windows;
using Zenranix.Modeler.Utility;
using Zenranix.Modeler.Utility.DIContainer;

namespace Zenranix.ConsoleLog
{
    internal class Program
    {
        /// <summary>
        /// The Windows Forms and WPF controls used require a single-threaded apartment thread.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            DialogHandlersUtil.RegisterDialogHandlers();
            InitContainer();
            var app = new Application(Platform.Detect);
            Zenranix.Modeler.Theming.Windows.Styling.Init();
            Zenranix.Modeler.UIFramework.Styling.Init();
            Zenranix.Modeler.UIFramework.Windows.Styling.Init();
            app.Run(new MainWindow());
        }

        private static void InitContainer()
        {
            AssemblyResolver.RegisterAssemblyResolveHandler();
            ServiceLocator.Initialize(
                new ContainerFactory(new AssemblyTypesProvider(new DefaultAssemblySource())).CreateContainer());
        }
    }
}
