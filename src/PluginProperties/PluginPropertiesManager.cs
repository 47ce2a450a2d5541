using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.XPath;

using GisCore.Extensions.ObjectExtensions;
using GisCore.Extensions.StreamExtensions;
using GisCore.Extensions.System;
using GisCore.Utils;

namespace GisCore.PluginProperties
{
    /// <summary>
    /// Shared creation policy means one instance per MEF container, so every importer sees and
    /// reorders the same property list.
    /// </summary>
    [Export(typeof(IPluginPropertiesManager))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class PluginPropertiesManager : IPartImportsSatisfiedNotification, IPluginPropertiesManager
    {
        #region Properties
        /// <summary>
        /// Available plugin properties [just for READ]
        /// </summary>
        [ImportMany(AllowRecomposition = true)]
        private List<IPluginProperties> _properties = null;
        /// <summary>
        /// Persistence of plugin properties (optional MEF import).
        /// </summary>
        [Import(AllowDefault = true)]
        private IPluginPropertiesConfigurationSectionHelper _configurationSectionHelper = null;
        /// <summary>
        /// Available plugin properties
        /// </summary>
        public virtual IPluginProperties[] PluginProperties
        {
            // Returns a snapshot copy, so callers cannot add or remove entries in the imported
            // list; a recomposition is not reflected in an array already handed out.
            get { return _properties.ToArray(); }
        }
        #endregion Properties

        #region Methods
        /// <summary>
        /// Called when all imports are satisfied. This notifies the part that it can commence processing that
        /// might rely on imports being set.
        /// </summary>
        public void OnImportsSatisfied()
        {
            try
            {
                // An exported helper wins; the per-user .config helper is only the fallback, and
                // it is set before Load because Load casts this field to a reader.
                if (_configurationSectionHelper == null)
                {
                    logger.Info("There is no MEF import to handle properties persitence => default implementation will be used.");
                    _configurationSectionHelper = new DefaultPluginPropertiesConfigurationSectionHelper();
                }

                // Exceptions from loading are logged and swallowed, so a corrupt or incompatible
                // configuration leaves the manager usable with whatever state the properties had.
                Load();
            }
            catch (Exception ex) { logger.ErrorException(null, ex); }
        }


        /// <summary>
        /// Retrieves a Type using its (partial) name.
        /// </summary>
        /// <param name="typeName">(Partial) name of the type to find.</param>
        /// <returns>
        /// Type with a full name equal to <paramref name="typeName"/>
        /// or assembly qualified name equal to <paramref name="typeName"/>,
        /// if exists. <c>Null</c> otherwise.
        /// </returns>
        public static Type GetType(string typeName)
        {
            // Resolves assemblies only among those already loaded in the AppDomain, by exact full
            // name, so a persisted type whose assembly is not yet loaded or has another version
            // resolves to null.
            Func<System.Reflection.AssemblyName, System.Reflection.Assembly> assemblyResolver = name =>
                {
                    string assemblyName = name.FullName;

                    return AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.FullName == assemblyName);
                };

            // throwOnError is false, so an unknown or malformed name yields null rather than an
            // exception.
            Type resultType = Type.GetType(typeName, assemblyResolver: assemblyResolver, typeResolver: null, throwOnError: false);

            if (resultType != null) return resultType;

            logger.Warn(string.Format("Could not load the Type '{0}'", typeName));

            return null;
        }

        #region Save
        /// <summary>
        /// Saves properties using default presistence implementation.
        /// </summary>
        public virtual void Save()
        {
            // The cast assumes the helper also implements IConfigurationSectionWriter; a helper
            // that does not throws InvalidCastException here.
            Save((IConfigurationSectionWriter)_configurationSectionHelper);
        }

        /// <summary>
        /// Saves properties.
        /// </summary>
        /// <param name="writer">Configuration section writer.</param>
        public virtual void Save(IConfigurationSectionWriter writer)
        {
            writer.ThrowIfNull(() => writer);
            writer.Write(Serialize());
        }

        /// <summary>
        /// Saves properties into the file.
        /// </summary>
        /// <param name="fileName">Settings file name.</param>
        public virtual void Save(string fileName)
        {
            Serialize().WriteToFile(fileName);
        }
        #endregion Save

        #region Load
        /// <summary>
        /// Loads properties using default presistence implementation.
        /// </summary>
        public virtual void Load()
        {
            // The same cast rule applies here: the helper must also implement
            // IConfigurationSectionReader.
            Load((IConfigurationSectionReader)_configurationSectionHelper);
        }
        /// <summary>
        /// Loads properties.
        /// </summary>
        /// <param name="reader">Configuration section reader.</param>
        public virtual void Load(IConfigurationSectionReader reader)
        {
            reader.ThrowIfNull(() => reader);

            Deserialize(reader.Read());
        }
        /// <summary>
        /// Loads properties from the file.
        /// </summary>
        /// <param name="fileName">Settings file name.</param>
        public virtual void Load(string fileName)
        {
            fileName.ThrowIfNull(() => fileName);

            // A missing file is not an error; nothing is deserialized and no property is updated,
            // not even from defaults.
            if (File.Exists(fileName))
            {
                using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    // Decodes with the system default code page, so a file written in another
                    // encoding may not round-trip non-ASCII text.
                    string data = Encoding.Default.GetString(fs.ReadFully());
                    Deserialize(data);
                }
            }
        }
        #endregion Load

        /// <summary>
        /// Serialize each plugin properties to single [wrapper] object.
        /// </summary>
        /// <returns>XML data.</returns>
        protected string Serialize()
        {
            // Wrap each plugin properties.
            List<Property> properties = new List<Property>();
            // Each entry stores the runtime type's assembly-qualified name so Deserialize can
            // match it back to the live object of that exact type.
            foreach (IPluginProperties prop in _properties)
            {
                properties.Add(new Property()
                {
                    TypeName = prop.GetType().AssemblyQualifiedName,
                    Data = prop.SeralizeObjectToXML<IPluginProperties>()
                });
            }

            // The whole list is written as one XML string; the order follows the current list,
            // with general properties first after a load.
            return properties.SeralizeObjectToXML<List<Property>>();
        }

        /// <summary>
        /// Deserialize string data to [wrapper] object. Sections are restoring in the original order.
        /// </summary>
        /// <param name="data">XML data.</param>
        protected void Deserialize(string data)
        {
            List<Property> properties = null;

            // Null or empty input is treated as "nothing persisted" and falls through to default
            // updates.
            if (string.IsNullOrEmpty(data))
            {
                logger.Info("Serialized data are empty (probably there is no persisted configuration)");
            }
            else
            {
                properties = data.DeserializeXML<List<Property>>();
                if (properties == null)
                {
                    logger.Warn("Configuration deserialization returns NULL");
                }
            }

            // Every property gets exactly one Update call: Update() with no argument for defaults,
            // or Update(deserialized) when a stored entry matches.
            if (properties == null)
            {
                // ... update properties from defauls.
                _properties.ForEach(prop => prop.Update());
            }
            else
            {
                // GENERAL PROPERTIES MUST BE FIRST
                int i = _properties.FindIndex(p => string.Equals(p.GetType().ToString(), "WELNEVEL.NAVIS.Commons.GeneralProperties", StringComparison.OrdinalIgnoreCase));
                // Moving this entry to index 0 makes it update before every other property; it
                // reorders the shared list itself, so later saves keep this order too.
                if (i >= 0)
                {
                    IPluginProperties general = _properties[i];
                    _properties.RemoveAt(i);
                    _properties.Insert(0, general);
                }

                // Deserialize wrapped propelperties...
                foreach (IPluginProperties prop in _properties)
                {
                    // Lookup is linear over the stored entries and re-resolves each type name for
                    // every property, so the cost is properties times entries.
                    bool updated = false;

                    foreach (Property wrappedProp in properties)
                    {
                        // Prepare target type.
                        Type type = GetType(wrappedProp.TypeName);

                        // Try to find the original properties type by type name.
                        if (prop.GetType().Equals(type))
                        {
                            // Deserialize
                            IPluginProperties deserializedProp = (IPluginProperties)type.DeserializeXML(wrappedProp.Data);
                            
                            // and update plugin properties object.
                            prop.Update(deserializedProp);
                            // Only the first stored entry of a matching type is applied;
                            // duplicates after it are ignored.
                            updated = true;
                            break;
                        }
                    }

                    // MAIN ATTENTION: no any persisted config, update from default
                    if (!updated)
                        prop.Update();
                }
            }
        }

        private static readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        #region Inner classes
        /// <summary>
        /// Wrapper for xml persistence,
        /// </summary>
        public class Property
        {
            /// <summary>
            /// Assembly qualified property type name.
            /// </summary>
            public string TypeName { get; set; }

            /// <summary>
            /// Serialized object.
            /// </summary>
            public string Data { get; set; }
        }
        /// <summary>
        /// Default implementation for persisting plugin properties. Persistence in .config configuration file.
        /// </summary>
        private class DefaultPluginPropertiesConfigurationSectionHelper : IPluginPropertiesConfigurationSectionHelper, IConfigurationSectionReader, IConfigurationSectionWriter
        {
            /// <summary>
            /// The section key in the .config file; changing it orphans any previously saved
            /// settings.
            /// </summary>
            private const string SECTION_NAME = "DefaultPluginPropertiesConfigurationSection";

            public string Read()
            {
                Configuration config = GetConfig();
                PluginPropertiesManagerSection section = config.Sections[SECTION_NAME] as PluginPropertiesManagerSection;

                // A section that is absent, or present under another section type, is replaced in
                // memory by an empty one, so Read returns "" and triggers defaults.
                if (section == null)
                {
                    if (config.Sections[SECTION_NAME] == null)
                        logger.Warn("Configuration was not found: " + SECTION_NAME);
                    else
                    {
                        logger.Warn("Configuration is not compatible: " + SECTION_NAME);
                        config.Sections.Remove(SECTION_NAME);
                    }

                    section = new PluginPropertiesManagerSection();
                    // MachineToLocalUser allows the section to be defined at user level, which the
                    // per-user configuration opened by GetConfig needs.
                    section.SectionInformation.AllowExeDefinition = ConfigurationAllowExeDefinition.MachineToLocalUser;
                    config.Sections.Add(SECTION_NAME, section);

                    logger.Info("Default configuration has been added: " + SECTION_NAME);
                }

                return section.Options;
            }

            public void Write(string data)
            {
                Configuration config = GetConfig();

                // The existing section is removed and re-added rather than edited, so a section of
                // an incompatible type is also overwritten.
                if (config.Sections[SECTION_NAME] != null)
                {
                    config.Sections.Remove(SECTION_NAME);
                }

                PluginPropertiesManagerSection section = new PluginPropertiesManagerSection() { Options = data };
                section.SectionInformation.AllowExeDefinition = ConfigurationAllowExeDefinition.MachineToLocalUser;
                config.Sections.Add(SECTION_NAME, section);
                // Saving writes the per-user configuration file; failures propagate to the caller
                // of Save.
                config.Save();
            }

            protected Configuration GetConfig()
            {
                // PerUserRoamingAndLocal opens the local user file merged with the roaming and
                // machine levels.
                return ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal);
            }

            private class PluginPropertiesManagerSection : ConfigurationSection
            {
                /// <summary>
                /// With DefaultValue "" an absent attribute reads as empty, which Deserialize
                /// treats as no stored configuration.
                /// </summary>
                [ConfigurationProperty("options", DefaultValue = "", IsRequired = false)]
                public string Options
                {
                    get
                    {
                        return (string)this["options"];
                    }
                    set
                    {
                        this["options"] = value;
                    }
                }
            }
        }
        #endregion Inner classes
        #endregion Methods
    }
}
