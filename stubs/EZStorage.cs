// Stand-in for EZStorage, the program's changed copy of the public XNA "EasyStorage" save library, which no
// package registry serves. Written from the program's callers: one always-present device that stores each
// container as a folder under SELBEVEX_SAVE_ROOT (default: LocalApplicationData/selbevex), takes file names
// with '\' sub-folders, and keeps each folder's file details in an XML index file in that folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Xna.Framework;

namespace EZStorage
{
    public delegate void FileAction(Stream stream);

    public enum Language
    {
        English,
        French,
        Spanish
    }

    public static class EZStorageSettings
    {
        /// <summary>
        /// Nothing in this stub reads the list. EasyStorage uses it to choose the language of the
        /// prompts and messages it shows, and this stub shows none.
        /// </summary>
        public static Language[] SupportedLanguages { get; private set; } = { Language.English };

        public static void SetSupportedLanguages(params Language[] languages)
        {
            SupportedLanguages = languages;
        }
    }

    public enum SaveDeviceEventResponse
    {
        Nothing,
        Prompt,
        Force,
        Cancel
    }

    public class SaveDeviceEventArgs : EventArgs
    {
        /// <summary>
        /// Never read in this stub, because the events that carry it are never raised. In
        /// EasyStorage, handlers set it after a cancelled or lost device to decide whether the
        /// player is prompted again.
        /// </summary>
        public SaveDeviceEventResponse Response { get; set; }
    }

    public class DirObject
    {
        public string Filename { get; set; }
        public DateTime DateModified { get; set; }
        public DateTime DateCreated { get; set; }
        public string Details { get; set; }
    }

    public interface ISaveDevice
    {
        string EZSA1 { get; }
        string EZSA2 { get; }
        void clear_EZSA1();
        void clear_EZSA2();
        string BuildPath(string containerName, string fileName);
        void Save(string containerName, string fileName, FileAction saveAction);
        void Save(string containerName, string fileName, FileAction saveAction, string details);
        void Load(string containerName, string fileName, FileAction loadAction);
        Stream LoadStream(string containerName, string fileName);
        void Delete(string containerName, string fileName);
        bool FileExists(string containerName, string fileName);
        void CreateDirectory(string containerName, string directory);
        string[] GetFiles(string containerName, string pattern);
        string[] GetFilesSimple(string containerName, string folder, string pattern);
        IEnumerable<DirObject> GetFilesExtended(string containerName, string folder, string extension);
        DirObject GetFileInfo(string containerName, string fileName);
        void AddFileToXML(string containerName, string fileName, string details);
        void ExternalRebuild(string containerName, string folder, string pattern);
    }

    public abstract class SaveDevice : ISaveDevice, IGameComponent, IUpdateable
    {
        const string IndexName = "EZStorageIndex.xml";
        static readonly object IndexLock = new object();

        bool enabled = true;
        int updateOrder;
        volatile bool promptPending;

        public string EZSA1 { get; private set; }
        public string EZSA2 { get; private set; }

        public event EventHandler<EventArgs> DeviceSelected;
        // Declared for the callers; the one device never fails or disconnects, so these are never raised.
#pragma warning disable CS0067
        public event EventHandler<SaveDeviceEventArgs> DeviceSelectorCanceled;
        public event EventHandler<SaveDeviceEventArgs> DeviceDisconnected;
#pragma warning restore CS0067
        public event EventHandler<EventArgs> EnabledChanged;
        public event EventHandler<EventArgs> UpdateOrderChanged;

        public bool Enabled
        {
            get { return enabled; }
            set
            {
                if (enabled == value) { return; }
                enabled = value;
                EnabledChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public int UpdateOrder
        {
            get { return updateOrder; }
            set
            {
                if (updateOrder == value) { return; }
                updateOrder = value;
                UpdateOrderChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public virtual void Initialize()
        {
        }

        /// <summary>There is no picker: the one device is chosen and DeviceSelected is raised on the next Update.</summary>
        public void PromptForDevice()
        {
            promptPending = true;
        }

        public virtual void Update(GameTime gameTime)
        {
            if (!promptPending) { return; }
            promptPending = false;
            DeviceSelected?.Invoke(this, EventArgs.Empty);
        }

        public void clear_EZSA1()
        {
            EZSA1 = null;
        }

        public void clear_EZSA2()
        {
            EZSA2 = null;
        }

        /// <summary>Container-relative path with single '\' separators and no leading or trailing '\'.</summary>
        public string BuildPath(string containerName, string fileName)
        {
            return string.Join("\\", Parts(fileName));
        }

        public void Save(string containerName, string fileName, FileAction saveAction)
        {
            Save(containerName, fileName, saveAction, null);
        }

        public void Save(string containerName, string fileName, FileAction saveAction, string details)
        {
            try
            {
                string path = RealPath(containerName, fileName);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                using (FileStream stream = new FileStream(path, FileMode.Create, FileAccess.Write))
                {
                    saveAction(stream);
                }
                if (details != null) { SetDetails(path, details); }
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                Fail("Save failed", fileName);
            }
        }

        public void Load(string containerName, string fileName, FileAction loadAction)
        {
            try
            {
                using (FileStream stream = File.OpenRead(RealPath(containerName, fileName)))
                {
                    loadAction(stream);
                }
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                Fail("Load failed", fileName);
            }
        }

        /// <summary>Opens the file for reading (the caller disposes it); null when it does not exist.</summary>
        public Stream LoadStream(string containerName, string fileName)
        {
            string path = RealPath(containerName, fileName);
            return File.Exists(path) ? File.OpenRead(path) : null;
        }

        public void Delete(string containerName, string fileName)
        {
            try
            {
                string path = RealPath(containerName, fileName);
                File.Delete(path);
                SetDetails(path, null);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                Fail("Delete failed", fileName);
            }
        }

        public bool FileExists(string containerName, string fileName)
        {
            return File.Exists(RealPath(containerName, fileName));
        }

        public void CreateDirectory(string containerName, string directory)
        {
            Directory.CreateDirectory(RealPath(containerName, directory));
        }

        /// <summary>Files in the container root matching the pattern.</summary>
        public string[] GetFiles(string containerName, string pattern)
        {
            return Find(RealPath(containerName, ""), pattern, false).Select(f => Relative(containerName, f)).ToArray();
        }

        /// <summary>Files in the folder matching the pattern; a null folder searches the whole container.</summary>
        public string[] GetFilesSimple(string containerName, string folder, string pattern)
        {
            return Find(RealPath(containerName, folder), pattern, folder == null).Select(f => Relative(containerName, f)).ToArray();
        }

        /// <summary>The folder's files with the extension, by name, with dates and details; null when the folder is missing.</summary>
        public IEnumerable<DirObject> GetFilesExtended(string containerName, string folder, string extension)
        {
            string dir = RealPath(containerName, folder);
            if (!Directory.Exists(dir)) { return null; }
            Dictionary<string, string> index;
            lock (IndexLock) { index = ReadIndex(dir); }
            return Find(dir, "*" + extension, false)
                .Select(f => Info(containerName, f, index))
                .OrderBy(d => d.Filename, StringComparer.OrdinalIgnoreCase)
                .ThenBy(d => d.Filename, StringComparer.Ordinal)
                .ToList();
        }

        public DirObject GetFileInfo(string containerName, string fileName)
        {
            string path = RealPath(containerName, fileName);
            lock (IndexLock)
            {
                return Info(containerName, path, ReadIndex(Path.GetDirectoryName(path)));
            }
        }

        public void AddFileToXML(string containerName, string fileName, string details)
        {
            SetDetails(RealPath(containerName, fileName), details);
        }

        /// <summary>Rebuilds the folder's index: keeps entries of files still there, adds "" for unlisted files matching the pattern.</summary>
        public void ExternalRebuild(string containerName, string folder, string pattern)
        {
            string dir = RealPath(containerName, folder);
            if (!Directory.Exists(dir)) { return; }
            lock (IndexLock)
            {
                Dictionary<string, string> index = ReadIndex(dir)
                    .Where(p => File.Exists(Path.Combine(dir, p.Key)))
                    .ToDictionary(p => p.Key, p => p.Value);
                foreach (string f in Find(dir, pattern, false))
                {
                    index.TryAdd(Path.GetFileName(f), "");
                }
                WriteIndex(dir, index);
            }
        }

        void Fail(string headline, string fileName)
        {
            EZSA1 = headline;
            EZSA2 = BuildPath("", fileName);
        }

        static string[] Parts(string name)
        {
            return (name ?? "").Split('\\', StringSplitOptions.RemoveEmptyEntries);
        }

        static string ContainerPath(string containerName)
        {
            string root = Environment.GetEnvironmentVariable("SELBEVEX_SAVE_ROOT");
            if (string.IsNullOrEmpty(root))
            {
                root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "selbevex");
            }
            return Path.Combine(root, containerName);
        }

        static string RealPath(string containerName, string name)
        {
            return Path.Combine(new[] { ContainerPath(containerName) }.Concat(Parts(name)).ToArray());
        }

        static string Relative(string containerName, string path)
        {
            return Path.GetRelativePath(ContainerPath(containerName), path).Replace(Path.DirectorySeparatorChar, '\\');
        }

        static IEnumerable<string> Find(string dir, string pattern, bool recurse)
        {
            if (!Directory.Exists(dir)) { return Enumerable.Empty<string>(); }
            EnumerationOptions options = new EnumerationOptions
            {
                MatchCasing = MatchCasing.CaseInsensitive,
                RecurseSubdirectories = recurse,
                AttributesToSkip = 0
            };
            return Directory.EnumerateFiles(dir, pattern, options).Where(f => Path.GetFileName(f) != IndexName);
        }

        static DirObject Info(string containerName, string path, Dictionary<string, string> index)
        {
            string details;
            index.TryGetValue(Path.GetFileName(path), out details);
            return new DirObject
            {
                Filename = Relative(containerName, path),
                DateModified = File.GetLastWriteTime(path),
                DateCreated = File.GetCreationTime(path),
                Details = details ?? ""
            };
        }

        static Dictionary<string, string> ReadIndex(string dir)
        {
            Dictionary<string, string> index = new Dictionary<string, string>();
            string path = Path.Combine(dir, IndexName);
            if (File.Exists(path))
            {
                foreach (XElement e in XDocument.Load(path).Root.Elements("file"))
                {
                    index[(string)e.Attribute("name")] = (string)e.Attribute("details") ?? "";
                }
            }
            return index;
        }

        static void WriteIndex(string dir, Dictionary<string, string> index)
        {
            new XDocument(new XElement("files", index.OrderBy(p => p.Key, StringComparer.Ordinal)
                .Select(p => new XElement("file", new XAttribute("name", p.Key), new XAttribute("details", p.Value)))))
                .Save(Path.Combine(dir, IndexName));
        }

        /// <summary>Sets (or with null removes) the file's entry in its folder's index.</summary>
        static void SetDetails(string path, string details)
        {
            string dir = Path.GetDirectoryName(path);
            string name = Path.GetFileName(path);
            lock (IndexLock)
            {
                Dictionary<string, string> index = ReadIndex(dir);
                if (details != null)
                {
                    index[name] = details;
                }
                else if (!index.Remove(name))
                {
                    return;
                }
                WriteIndex(dir, index);
            }
        }
    }

    public sealed class SharedSaveDevice : SaveDevice
    {
    }
}
