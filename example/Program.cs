/*
 * Drives the library from the command line. Build writes a Build-mode configuration for each of
 * four prerequisites and calls Prepare on each. Install loads the archive's assemblies and .sspf
 * documents into the shared PrerequisiteManager and runs a check list in a window. When the checks
 * finish, it downloads and installs each prerequisite whose status is WillBeInstalled.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using SharpSetup.Base;
using SharpSetup.Prerequisites.Base;
using SharpSetup.Prerequisites.Standard;
using SharpSetup.UI.Controls;

namespace SharpSetup.Example
{
    /// <summary>
    /// Plays the setup program's part: "build ARCHIVE MIRROR-URL" prepares a package of
    /// prerequisites, "install ARCHIVE" checks them in a window and installs what is missing.
    /// </summary>
    public static class Program
    {
        const string Namespace = "http://sharpsetup.eu/schemas/prerequisite/2011";

        [STAThread]
        public static int Main(string[] args)
        {
            // Arguments must match a verb and count exactly; the archive path is made absolute
            // before use.
            if (args.Length == 3 && args[0] == "build")
                return Build(Path.GetFullPath(args[1]), args[2]);
            if (args.Length == 2 && args[0] == "install")
                return Install(Path.GetFullPath(args[1]));
            Console.Error.WriteLine("usage: Example build ARCHIVE MIRROR-URL | install ARCHIVE");
            return 2;
        }

        static int Build(string archive, string mirror)
        {
            Directory.CreateDirectory(archive);
            var windows = new WindowsPrerequisite();
            // A Windows prerequisite needs at least one listed version; the tests show its status
            // getter throws with none.
            windows.Versions.Add(new VersionSpecification() { Release = WindowsRelease.WindowsXP, ServicePack = 3 });
            var prerequisites = new Dictionary<string, PrerequisiteBase>()
            {
                { "windows", windows },
                { "dotnet35", new DotNetPrerequisite() { VersionRequired = DotNetVersion.DotNet35, ServicePackRequired = 1, VersionToInstall = DotNetVersionFull.DotNet35Sp1 } },
                { "dotnet40", new DotNetPrerequisite() { VersionRequired = DotNetVersion.DotNet40Full, VersionToInstall = DotNetVersionFull.DotNet40Full } },
                { "dokan", new DokanPrerequisite.DokanPrerequisite() },
            };
            foreach (var p in prerequisites)
            {
                Configure(p.Value, p.Key, archive, mirror);
                // Prepare must follow Configure, whose Initialize call hands the prerequisite its
                // Build-mode configuration.
                p.Value.Prepare();
                Console.WriteLine("Prepared " + p.Key);
            }
            return 0;
        }

        /// <summary>
        /// Writes the prerequisite's configuration document (its serialized form, then its default
        /// files, each download provider pointed at the mirror) and initializes it for Build mode.
        /// </summary>
        public static void Configure(PrerequisiteBase prerequisite, string name, string archive, string mirror)
        {
            var doc = new XmlDocument();
            XmlElement root = (XmlElement)doc.AppendChild(doc.CreateElement("prerequisite", Namespace));
            root.SetAttribute("id", prerequisite.Id);
            var serialized = new StringWriter();
            new XmlSerializer(prerequisite.GetType()).Serialize(serialized, prerequisite);
            var fragment = new XmlDocument();
            fragment.LoadXml(serialized.ToString());
            // ImportNode copies the serialized element into doc, since a node cannot be appended
            // to another document.
            root.AppendChild(doc.ImportNode(fragment.DocumentElement, true));
            // Files is parsed on first read, so reading it before the files element below is
            // appended would cache an empty set. ArchiveDirectory is what '%internal%' in local
            // locations expands to.
            prerequisite.Initialize(new PrerequisiteConfiguration(prerequisite, name, doc, PrerequisiteRunMode.Build,
                new RuntimeContext() { ArchiveDirectory = archive }));

            fragment.LoadXml(prerequisite.DefaultFileConfiguration);
            foreach (XmlElement file in fragment.GetElementsByTagName("file", Namespace))
                foreach (XmlElement provider in file.GetElementsByTagName("provider", Namespace))
                    if (provider.GetAttribute("name") == "download")
                    {
                        XmlElement location = fragment.CreateElement("location", Namespace);
                        // Trailing slashes are trimmed so exactly one separates mirror and file
                        // name: mirror 'm//' and file 'a.exe' give 'm/a.exe'.
                        location.SetAttribute("path", mirror.TrimEnd('/') + "/" + file.GetAttribute("name"));
                        provider.AppendChild(location);
                    }
            root.AppendChild(doc.ImportNode(fragment.DocumentElement, true));
        }

        /// <summary>
        /// Registers every prerequisite of the archive: the class with the document's id, from the
        /// assemblies that Prepare copied there, configured for Install mode.
        /// </summary>
        public static void Load(string archive)
        {
            var classes = new Dictionary<string, Type>();
            // Every dll is loaded and scanned; a later class with the same id replaces an earlier
            // one in the map.
            foreach (string assembly in Directory.GetFiles(archive, "*.dll"))
                foreach (Type type in Assembly.LoadFrom(assembly).GetTypes())
                    foreach (PrerequisiteIdAttribute id in type.GetCustomAttributes(typeof(PrerequisiteIdAttribute), false))
                        classes[id.Id] = type;

            foreach (string sspf in Directory.GetFiles(archive, "*.sspf"))
            {
                var doc = new XmlDocument();
                doc.Load(sspf);
                // A document whose id no loaded class carries makes this lookup throw
                // KeyNotFoundException.
                Type type = classes[doc.DocumentElement.GetAttribute("id")];
                var prerequisite = (PrerequisiteBase)new XmlSerializer(type).Deserialize(
                    new XmlNodeReader(doc.DocumentElement["prerequisiteObject", Namespace]));
                // The name is the document's file name without extension: 'dotnet35.sspf' gives
                // 'dotnet35'.
                prerequisite.Initialize(new PrerequisiteConfiguration(prerequisite, Path.GetFileNameWithoutExtension(sspf), doc,
                    PrerequisiteRunMode.Install, new RuntimeContext() { ArchiveDirectory = archive }));
                PrerequisiteManager.Instance.Prerequisites.Add(prerequisite);
            }
        }

        static int Install(string archive)
        {
            Load(archive);
            PrerequisiteManager.Instance.Progress += (sender, e) =>
            {
                // Percent is parts per million divided by 10000 in integer arithmetic, so 456789
                // prints 45%. The description, when set, replaces the file name.
                if (e.Description != null || e.PartsPerMillion >= 0)
                    Console.WriteLine("  {0} {1}", e.Description ?? e.Filename, e.PartsPerMillion >= 0 ? e.PartsPerMillion / 10000 + "%" : "");
            };

            var list = new PrerequisiteList() { Dock = DockStyle.Fill };
            list.CheckItems.Add(new PrerequisiteCheckItem() { Id = "disk", Title = "Free disk space" });
            list.Check += (sender, e) =>
            {
                long free = new DriveInfo(archive).AvailableFreeSpace;
                // 100L << 20 is 104857600 bytes, and only more than that is Ok. Shifting by 20
                // rounds the message down to whole MB, e.g. 157286400 bytes shows 150 MB.
                e.Status = free > 100L << 20 ? PrerequisiteCheckStatus.Ok : PrerequisiteCheckStatus.Error;
                e.Message = (free >> 20) + " MB free";
            };
            var form = new Form() { Text = "Prerequisites", Width = 520, Height = 240 };
            form.Controls.Add(list);
            // Set by the Finish handler and read only after Application.Run returns, when the form
            // has closed.
            int result = 0;
            list.Finish += (sender, e) =>
            {
                // The overall check status is only printed; installing proceeds even when a check
                // failed.
                result = InstallMissing(list.Status);
                form.Close();
            };
            form.Shown += (sender, e) => list.Start();
            Application.Run(form);

            // True once anything in this process called Installer.Reboot.
            Console.WriteLine(Installer.RebootRequired ? "A restart is required." : "No restart is required.");
            return result;
        }

        static int InstallMissing(PrerequisiteCheckStatus overall)
        {
            Console.WriteLine("Checked: " + overall);
            try
            {
                foreach (PrerequisiteBase prerequisite in PrerequisiteManager.Instance.Prerequisites)
                {
                    PrerequisiteStatus status = prerequisite.Status;
                    Console.WriteLine("{0}: {1} {2}", prerequisite.Name, status.Type, status.Description);
                    // Prerequisites that are already installed, not needed or impossible are
                    // listed but left alone.
                    if (status.Type != PrerequisiteStatusType.WillBeInstalled)
                        continue;
                    prerequisite.Download();
                    prerequisite.Install();
                    Console.WriteLine("{0}: {1}", prerequisite.Name, prerequisite.Status.Type);
                }
                return 0;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.Message);
                return 1;
            }
        }
    }
}
