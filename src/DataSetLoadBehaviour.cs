using UnityEngine;
using System.Collections.Generic;

public class DataSetLoadBehaviour : MonoBehaviour
{

	private const int OffLineRecognitionCount = 10; // 模板个数

	private string mDatasetsRootPath;
	private bool mLoadedCache;
	List<string> mCachedDatasets = new List<string>();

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
				
				for (int i = 0; i < patternCountToRemove; i++){
					
					string datasetName = mCachedDatasets[i];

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
	}

	public void ActiveCacheDatasets(bool active)
	{
	}

	public void DeactiveDatasetsExceptName(string name)
	{
	}


	public void RemoveDatasetWithName(string name)
	{
	}

	public void LoadDatasetsCache(string name)
	{
	}


	public void LoadDatasetsCacheFromDisk(string savePath)
	{
	}


	public void LoadDatasetsIOS()
	{

	}

	public void LoadDatasetsAndroid()
	{

	}

}
