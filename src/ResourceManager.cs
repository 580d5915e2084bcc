/*
 * Loads textures from files named by key and path pairs under a root folder into a key table. Each
 * frame starts at most one load, in list order, and the loads finish asynchronously. Once the
 * table holds as many entries as there are paths, the non-null textures are copied once into the
 * serialized list. Awake starts loading; StartTableUpdate clears everything and starts again. A
 * failed load adds no entry, and a repeated key replaces one, so either keeps the count short and
 * the list stays unfilled.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using System.Xml.Serialization;
using System.IO;

public class ResourceManager : SingletonBase<ResourceManager>
{
	[System.Serializable]
	public class ResourcePath
	{
		public string key;
		public string path;
	}

	[SerializeField]
	private List<Texture2D> _textures;

	[SerializeField]
	private string _rootPath = string.Empty;
	
	[SerializeField]
	private List<ResourcePath> _texturePathes = new List<ResourcePath>();

	private Dictionary<string, Texture2D> _textureTable = new Dictionary<string, Texture2D>();



	protected override void OnAwake()
	{
		base.OnAwake();

		StartTableUpdate();
	}

	private bool _startedTableUpdate = false;
	/// <summary>
	/// Index of the next path whose load will be started.
	/// </summary>
	private int _updateIndex = 0;

	private bool _doneViewUpdate = false;

	protected override void OnUpdate()
	{
		base.OnUpdate();

		if(_startedTableUpdate)
		{
			_UpdateTable();
		}

		// This compares finished loads with listed paths, not with the number of loads started.
		if(_textureTable.Count == _texturePathes.Count)
		{
            _UpdateView();
		}
	}


		
	//===============================================
	// TextureTable
	//===============================================

	public bool IsContainsKey(string key)
	{
		return _textureTable.ContainsKey(key);
	}

	public Texture2D GetTexture(string key)
	{
		// A key that is not there throws, so check IsContainsKey first.
		return _textureTable[key];
	}

	public void StartTableUpdate()
	{
		// Clears the visible list and the table and resets the flag, so _UpdateView rebuilds the
		// list once every path has loaded again.
		_textures.Clear();
		_textureTable.Clear();


		_updateIndex = 0;

		_doneViewUpdate = false;

		_startedTableUpdate = true;
	}

	private void _StopTableUpdating()
	{
		_startedTableUpdate = false;
	}

	private void _UpdateView()
	{
        //끝났으면 끝내라 아학
		if(_doneViewUpdate)
		{
			return;
		}

		foreach(KeyValuePair<string, Texture2D> pair in _textureTable) 
		{
			if(pair.Value != null)
			{
				_textures.Add(pair.Value);
			}
		}

		_doneViewUpdate = true;
	}

	private void _UpdateTable()
	{
		// Example: with three paths, frames 1 to 3 each start one load, and frame 4 stops the
		// stepping.
		if(_updateIndex < _texturePathes.Count)
		{
			_LoadTexture(_texturePathes[_updateIndex]);
			_updateIndex++;
		}
		else
		{
			_StopTableUpdating();
		}
	}

	private void _LoadTexture(ResourcePath texturePath)
	{
		StartCoroutine(_AsynchronousDownload(texturePath));
	}
	
	/// <summary>
	/// 텍스쳐를 비동기로 파일에서 불러와 테이블에 담습니다.
	/// </summary>
	/// <param name="texturePath">텍스쳐 키와 경로.</param>
	private IEnumerator _AsynchronousDownload(ResourcePath texturePath)
	{
        string fullPath = Path.Combine(_rootPath, texturePath.path);
        
		// The combined path is read as a local file URL, and the coroutine resumes once the
		// request finishes.
		WWW www = new WWW("file://" + fullPath);
		yield return www;
		
		// An empty error means the load succeeded; a failed load is only logged.
		if(string.IsNullOrEmpty(www.error))
		{
			_AddOrUpdate(texturePath, www.texture);
		}
		else
		{
			Debug.LogWarning(www.error);
		}
	}

    //딕셔너리에 텍스쳐를 업데이트한다
	private void _AddOrUpdate(ResourcePath texturePath, Texture2D loadedTexture)
	{
		// A key that is already in the table gets the newer texture.
		if(_textureTable.ContainsKey(texturePath.key))
		{
			_textureTable[texturePath.key] = loadedTexture;
		}
		else
		{
			_textureTable.Add(texturePath.key, loadedTexture);
		}
	}
}
