/*
 * Tests the plugin infrastructure: MEF composes a SinglePlugin subclass with the shared event
 * manager, and disposal runs once; PluginEventManager keeps delivering after a handler throws and
 * rejects null arguments; PluginPropertiesManager saves a file and loads it again.
 */
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Threading;
using GisCore.PluginEvents;
using GisCore.PluginProperties;
using Xunit;

namespace GisCore.Tests
{
    /// <summary>
    /// [Export] lets the TypeCatalog find the class; its overrides do nothing, so only behaviour
    /// from the base class is tested.
    /// </summary>
    [Export]
    public class CountingPlugin : SinglePlugin
    {
        public int DisposeCalls;

        /// <summary>
        /// Exposes the protected _eventManager so the test can check what MEF imported.
        /// </summary>
        public IPluginEventManager EventManager { get { return _eventManager; } }

        public override string Title { get { return "Counting"; } }

        public override void OnImportsSatisfied() { }

        public override void Initialized() { }

        public override void NotifyEvent(IPluginInfo sender, PluginEvent e) { }

        /// <summary>
        /// Counts calls that reach this override; the test disposes twice and expects one, so the
        /// base Dispose has to skip repeated calls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            DisposeCalls++;
        }
    }

    public class SinglePluginTests
    {
        [Fact]
        public void MefComposesPluginWithSharedEventManager()
        {
            // The catalog holds only these two types, and PluginEventManager is the only source
            // for the IPluginEventManager import.
            using (var container = new CompositionContainer(new TypeCatalog(typeof(CountingPlugin), typeof(PluginEventManager))))
            {
                var plugin = container.GetExportedValue<CountingPlugin>();

                Assert.NotNull(plugin.EventManager);
                // The container returns the same instance that the plugin received, so all plugins
                // composed here share one event manager.
                Assert.Same(container.GetExportedValue<IPluginEventManager>(), plugin.EventManager);
                Assert.IsAssignableFrom<IPlugin>(plugin);
                // Id defaults to the plugin type's full name.
                Assert.Equal(typeof(CountingPlugin).FullName, plugin.Id);

                plugin.Dispose();
                plugin.Dispose();
                Assert.Equal(1, plugin.DisposeCalls);
            }
        }
    }

    public class EventExchangeRuleTests
    {
        private class Handler : IEventHandler
        {
            /// <summary>
            /// Counts down from 2, one step for each event, so Wait succeeds only after both events
            /// are handled.
            /// </summary>
            public readonly CountdownEvent Delivered = new CountdownEvent(2);

            public void NotifyEvent(IPluginInfo sender, PluginEvent e)
            {
                Delivered.Signal();
                // Signal runs before the throw, so the "bad" event still counts and the "good" one
                // must arrive after the exception.
                if (e.Name == "bad") throw new InvalidOperationException("bad event");
            }
        }

        [Fact]
        public void DeliveryGoesOnAfterAHandlerThrows()
        {
            using (var manager = new PluginEventManager())
            {
                var handler = new Handler();
                manager.RegisterEvent(handler, "bad");
                manager.RegisterEvent(handler, "good");

                manager.RaiseEvent(this, new PluginEvent("bad"));
                manager.RaiseEvent(this, new PluginEvent("good"));
                // Waiting with a timeout allows delivery to happen on another thread.
                Assert.True(handler.Delivered.Wait(5000));
            }
        }

        [Fact]
        public void NullArgumentsAreRejected()
        {
            using (var manager = new PluginEventManager())
            {
                var handler = new Handler();
                // Each null handler, event name, sender or event throws PluginEventException
                // rather than ArgumentNullException.
                Assert.Throws<PluginEventException>(() => manager.RegisterEvent(null, "a"));
                Assert.Throws<PluginEventException>(() => manager.RegisterEvent(handler, null));
                Assert.Throws<PluginEventException>(() => manager.ReleaseEvent(null, "a"));
                Assert.Throws<PluginEventException>(() => manager.ReleaseEvent(handler, null));
                Assert.Throws<PluginEventException>(() => manager.ReleaseEventHandler(null));
                Assert.Throws<PluginEventException>(() => manager.RaiseEvent(null, new PluginEvent("a")));
                Assert.Throws<PluginEventException>(() => manager.RaiseEvent(this, null));
            }
        }
    }

    public class PluginPropertiesManagerTests
    {
        [Fact]
        public void SavedFileLoadsWhileOpenElsewhere()
        {
            // GetTempFileName creates an empty file, and Save overwrites it.
            string fileName = Path.GetTempFileName();
            using (var container = new CompositionContainer(new TypeCatalog(typeof(PluginPropertiesManager))))
            {
                var manager = container.GetExportedValue<IPluginPropertiesManager>();
                manager.Save(fileName);
                // "ArrayOfProperty" is the root element that XmlSerializer writes for a collection
                // of Property, so the file contains XML even when no properties are present.
                Assert.Contains("ArrayOfProperty", File.ReadAllText(fileName));

                // This handle allows only other readers, so Load must open the file for reading
                // only and allow an existing reader.
                using (new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    manager.Load(fileName);
                }
            }
            // The file is deleted after the container, and so the manager, is disposed.
            File.Delete(fileName);
        }
    }
}
