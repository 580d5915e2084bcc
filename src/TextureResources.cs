/*
 * Loads every PNG under SybeVelPath.DataPath combined with localPath into textures when refreshNow
 * is set. It keeps two parallel arrays, one of file names without extension and one of the
 * matching textures. GetImage looks a texture up by name, and a refresh replaces both arrays
 * together so their indexes stay aligned.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;

using GoogleFu;

#region TheCodeToEdit

[ExecuteInEditMode]
public class TextureResources : SingletonBase<TextureResources>
{
    public string localPath;
    public bool refreshNow = false;

    [SerializeField]
    private string[] _names;

    [SerializeField]
    private Texture2D[] _textures;

    public Texture2D GetImage(string key)
    {
        // An unknown key returns null. If a name occurs twice, IndexOf finds the first entry,
        // which comes from the later file in GetFiles order because the refresh inserts at the
        // front.
        int idx = Array.IndexOf(_names, key);
        if (idx < 0) return null;

        return _textures[idx];
    }


    protected override void OnUpdate()
    {
        base.OnUpdate();

        if (refreshNow)
        {
            refreshNow = false;

            string resPath = Path.Combine(SybeVelPath.DataPath, localPath);
            if (!Directory.Exists(resPath))
            {
                Debug.LogWarning("directory not found!");
                return;
            }
            // Subfolders are searched too, so the stored names are bare file names and can repeat.
            string[] files = Directory.GetFiles(resPath, "*.png", SearchOption.AllDirectories);
            if (files != null)
            {
                List<Texture2D> list = new List<Texture2D>();
                List<string> names = new List<string>();

                for (int i = 0; i < files.Length; i++)
                {
                    // Each texture starts at 1×1, and LoadImage resizes it to the PNG. Inserting
                    // at index 0 reverses the file order, and doing it for both lists in step
                    // keeps each name at the same index as its texture.
                    list.Insert(0, new Texture2D(1, 1));
                    list[0].LoadImage(File.ReadAllBytes(files[i]));

                    names.Insert(0, Path.GetFileNameWithoutExtension(files[i]));
                }

                // The textures of the previous refresh are released before they are replaced.
                if (_textures != null)
                    foreach (Texture2D texture in _textures)
                        DestroyImmediate(texture);

                _names = names.ToArray();
                _textures = list.ToArray();
            }
        }
    }
}

#endregion
