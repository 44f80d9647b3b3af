/*
 * Tracks recognition template datasets that are stored as files under one root directory, and
 * loads them into the tracker through ISARWrapper. In cache mode it keeps an ordered list of
 * cached names, saved to cachedDatasets.txt, and evicts the oldest entries so that at most ten
 * stay cached. In other modes it loads every file in the directory. mActiveDatasets records which
 * names were loaded, so each one is sent to the tracker once. SetAddExternalSearchDir must run
 * first, because every path is built from the root it stores.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class DataSetLoadBehaviour : MonoBehaviour
{

	private const int OffLineRecognitionCount = 10; // 模板个数

	private string mDatasetsRootPath;
	private bool mLoadedCache;
	List<string> mCachedDatasets = new List<string>();
	List<string> mActiveDatasets = new List<string>();

	private static DataSetLoadBehaviour mDataSetLoadBehaviour = null;
	public static DataSetLoadBehaviour Instance{
		get{
			if (mDataSetLoadBehaviour == null){
				mDataSetLoadBehaviour = FindObjectOfType<DataSetLoadBehaviour>();
			}
			return mDataSetLoadBehaviour;
		}
	}

	public void SetAddExternalSearchDir(string path)
	{
		mDatasetsRootPath = path;

		// The cache list is read from disk only on the first call. Later calls change the root but
		// keep the list already in memory.
		if (!mLoadedCache)
		{
			mLoadedCache = true;
			string datasetSearchPath = mDatasetsRootPath + "/cachedDatasets.txt";
			LoadDatasetsCacheFromDisk(datasetSearchPath);
		}
	}

	public void LoadTemplate(string name){

		if (MyISARUnity.arplayMode == ARPlayMode.MODE_CACHE){
			
			if (mCachedDatasets.Count >= OffLineRecognitionCount){
				// cached datasets has 11 sets, remove exceeding one
				
				int patternCountToRemove = 1 + mCachedDatasets.Count - OffLineRecognitionCount;
				
				// With ten cached names the count to remove is 1 + 10 - 10 = 1. The oldest name at
				// index 0 is dropped and its file deleted, which leaves room for the name about to
				// be added.
				for (int i = 0; i < patternCountToRemove; i++){
					
					string datasetName = mCachedDatasets[0];

					RemoveDatasetWithName(datasetName);
					mCachedDatasets.RemoveAt(0);
				}
			}

		}

		if (MyISARUnity.arplayMode == ARPlayMode.MODE_CACHE){
			LoadDatasetsCache(name);
		}else{
			LoadDatasetsAndroid();
		}
	
	}

	public void DestroyAllDataSets(bool destroy)
	{
		mActiveDatasets.Clear();
	}

	public void ActiveCacheDatasets(bool active)
	{
		if (!active) {
			mActiveDatasets.Clear();
			return;
		}
		foreach (string name in mCachedDatasets) {
			LoadDataset(name);
		}
	}

	public void DeactiveDatasetsExceptName(string name)
	{
		// Keeps only the entries equal to name. If name isn't active, the list ends up empty.
		mActiveDatasets.RemoveAll(activeName => activeName != name);
	}


	public void RemoveDatasetWithName(string name)
	{
		mActiveDatasets.Remove(name);
		File.Delete(mDatasetsRootPath + "/" + name);
	}

	public void LoadDatasetsCache(string name)
	{
		// A name that is already present keeps its original position, so reloading it doesn't make
		// it the newest for eviction.
		if (!mCachedDatasets.Contains(name)) {
			mCachedDatasets.Add(name);
		}
		File.WriteAllLines(mDatasetsRootPath + "/cachedDatasets.txt", mCachedDatasets);
		LoadDataset(name);
	}


	public void LoadDatasetsCacheFromDisk(string savePath)
	{
		if (File.Exists(savePath)) {
			mCachedDatasets.AddRange(File.ReadAllLines(savePath));
		}
	}


	public void LoadDatasetsIOS()
	{

	}

	public void LoadDatasetsAndroid()
	{
		foreach (string path in Directory.GetFiles(mDatasetsRootPath)) {
			if (Path.GetFileName(path) != "cachedDatasets.txt") {
				LoadDataset(Path.GetFileName(path));
			}
		}
	}

	// 加载模板到设备
	void LoadDataset(string name)
	{
		// The tracker call is skipped for names that are already active. A name is recorded as
		// active only when the load returns true, so a failed load is tried again on the next
		// call.
		if (!mActiveDatasets.Contains(name) && ISARWrapper.Instance.ISARLoadTempLate(mDatasetsRootPath + "/" + name)) {
			mActiveDatasets.Add(name);
		}
	}

}
