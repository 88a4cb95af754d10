// Stand-in for Microsoft.WindowsAPICodePack.Dialogs (WindowsAPICodePack), which NuGet does not
// serve here: only the members the mixer calls, shown through WPF's own Microsoft.Win32 dialogs.
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public enum CommonFileDialogResult { None, Ok, Cancel }

    public class CommonFileDialogFilter
    {
        public CommonFileDialogFilter(string displayName, string extensionList)
        {
            DisplayName = displayName;
            ExtensionList = extensionList;
        }

        public string DisplayName { get; }
        public string ExtensionList { get; }
    }

    public abstract class CommonFileDialog
    {
        protected CommonFileDialog(string title) { Title = title; }

        /// <summary>
        /// Title is set only through the constructor here, whereas WindowsAPICodePack's Title is a
        /// settable property.
        /// </summary>
        public string Title { get; }
        public string InitialDirectory { get; set; }
        public bool RestoreDirectory { get; set; }
        public List<CommonFileDialogFilter> Filters { get; } = new List<CommonFileDialogFilter>();
        public string FileName { get; protected set; }

        protected abstract FileDialog CreateDialog();

        public virtual CommonFileDialogResult ShowDialog()
        {
            FileDialog dialog = CreateDialog();
            dialog.Title = Title;
            dialog.InitialDirectory = InitialDirectory;
            dialog.RestoreDirectory = RestoreDirectory;
            dialog.Filter = string.Join("|", Filters.Select(f => f.DisplayName + "|" + f.ExtensionList));
            if (dialog.ShowDialog() != true)
            {
                return CommonFileDialogResult.Cancel;
            }
            FileName = dialog.FileName;
            OnAccepted(dialog);
            return CommonFileDialogResult.Ok;
        }

        protected virtual void OnAccepted(FileDialog dialog) { }
    }

    public class CommonOpenFileDialog : CommonFileDialog
    {
        public CommonOpenFileDialog() : this(null) { }
        public CommonOpenFileDialog(string title) : base(title) { }

        public bool IsFolderPicker { get; set; }
        public bool Multiselect { get; set; }
        public IEnumerable<string> FileNames { get; private set; }

        protected override FileDialog CreateDialog()
        {
            return new OpenFileDialog { Multiselect = Multiselect };
        }

        protected override void OnAccepted(FileDialog dialog)
        {
            FileNames = dialog.FileNames;
        }

        public override CommonFileDialogResult ShowDialog()
        {
            if (!IsFolderPicker)
            {
                return base.ShowDialog();
            }
            var folder = new OpenFolderDialog { Title = Title, InitialDirectory = InitialDirectory };
            if (folder.ShowDialog() != true)
            {
                return CommonFileDialogResult.Cancel;
            }
            FileName = folder.FolderName;
            FileNames = folder.FolderNames;
            return CommonFileDialogResult.Ok;
        }
    }

    public class CommonSaveFileDialog : CommonFileDialog
    {
        public CommonSaveFileDialog() : this(null) { }
        public CommonSaveFileDialog(string title) : base(title) { }

        public string DefaultExtension { get; set; }

        protected override FileDialog CreateDialog()
        {
            return new SaveFileDialog { DefaultExt = DefaultExtension, AddExtension = true };
        }
    }
}
