using System;
using System.IO;
using System.Windows.Forms;

/// <summary>
/// The file dialogs, shown on the dialog thread. On OK the folder, name (without extension) and
/// extension are set before onOK gets the full path; any exception, from the dialog or a callback,
/// ends in onFail and is never thrown.
/// </summary>
public static class DialogHelper
{
    public static void OpenOpenFileDialog(ref string directory, ref string fileName, ref string extension,
        Action<string> onOK, Action<string> onCancel, Action onFail, params string[] extensions)
    {
        try
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.CheckFileExists = true;
                _Show(dialog, ref directory, ref fileName, ref extension, onOK, onCancel, extensions);
            }
        }
        catch (Exception)
        {
            if (onFail != null) onFail();
        }
    }

    public static void OpenSaveFileDialog(ref string directory, ref string fileName, ref string extension,
        Action<string> onOK, Action<string> onCancel, Action onFail, params string[] extensions)
    {
        try
        {
            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                // Overwriting is confirmed by the program's own confirm window.
                dialog.OverwritePrompt = false;
                dialog.AddExtension = true;
                _Show(dialog, ref directory, ref fileName, ref extension, onOK, onCancel, extensions);
            }
        }
        catch (Exception)
        {
            if (onFail != null) onFail();
        }
    }

    static void _Show(FileDialog dialog, ref string directory, ref string fileName, ref string extension,
        Action<string> onOK, Action<string> onCancel, string[] extensions)
    {
        string[] filters = new string[extensions.Length];
        for (int i = 0; i < extensions.Length; i++)
            filters[i] = string.Format("{0} (*.{0})|*.{0}", extensions[i]);
        dialog.Filter = string.Join("|", filters);
        if (extensions.Length > 0)
            dialog.DefaultExt = extensions[0];
        if (!string.IsNullOrEmpty(directory) && Directory.Exists(directory))
            dialog.InitialDirectory = directory;
        if (!string.IsNullOrEmpty(fileName))
            dialog.FileName = fileName;

        if (dialog.ShowDialog() == DialogResult.OK)
        {
            string path = dialog.FileName;
            directory = Path.GetDirectoryName(path);
            fileName = Path.GetFileNameWithoutExtension(path);
            extension = Path.GetExtension(path).TrimStart('.');
            if (onOK != null) onOK(path);
        }
        else if (onCancel != null)
        {
            onCancel(dialog.FileName);
        }
    }
}
