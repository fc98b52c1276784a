using System;

namespace Sage.VELNENIX.API
{
	internal class mbObjMap
	{
		//structure to hold map keys
		private struct MBObjMap_t
		{
			// these need to be objects, not pointers
			public object o;
			public string key;
		};

		//the container for map keys
		MBObjMap_t[] objMap = null;

		private int nPos = 0;

		//size of the conatiner and number of objects contained
		private int nMapSize = 0;
		private int nMapCount = 0;

		//increment for allocate/reallocate
		private const int nMapChunk = 64;	

		static mbObjMap()
		{
			new mbAPIGlobal();
		}

		public mbObjMap()
		{
			grow();
			reset();
		}

		~mbObjMap()
		{
			clear();
		}

		/// <summary>
		/// Allocates memeory for the container
		/// </summary>
		private void grow()
		{
			// adjust the size of the map
			nMapSize += nMapChunk;

			//decalre a temporary container
			MBObjMap_t[] objMapTemp = new MBObjMap_t[nMapSize + 1];

			//check if the container is being used
			if( objMap != null )
			{
				//move any data from the container in use to the new copy
				Array.Copy(objMap, objMapTemp, Math.Min(objMap.Length, objMapTemp.Length));
			}

			//point to the new container
			objMap = objMapTemp;
		}

		/// <summary>
		/// Adds an IResponder object to the map container
		/// </summary>
		/// <param name="obj">Map value</param>
		/// <param name="strKey">Map key</param>
		/// <returns>0 if successful</returns>
		public int addObj(mbAPIResponseHandler obj, string strKey)
		{
			//Make sure we have enough space in the container
			if (nMapCount >= nMapSize)
			{
				grow();
			}

			objMap[nMapCount].o = obj;
			objMap[nMapCount].key = strKey;
            nMapCount++;

			return 0;
		}

		/// <summary>
		/// Adds an ICustomFieldiResponder object to the map container for custom field requests
		/// </summary>
		/// <param name="obj">Map value</param>
		/// <param name="strKey">Map key</param>
		/// <returns>0 if successful</returns>
		public int CustomFieldAddObj(CustomFieldAPIRequestHandler obj, string strKey)
		{
			//Make sure we have enough space in the container
			if (nMapCount >= nMapSize)
			{
				grow();
			}

			objMap[nMapCount].o = obj;
			objMap[nMapCount].key = strKey;
			nMapCount++;

			return 0;
		}

		/// <summary>
		///  Adds an mbAPIRequestHandler object to the map container.
		/// </summary>
		/// <param name="obj">Map value</param>
        /// <param name="strKey">Map key</param>
		/// <returns>0 if successful</returns>
		public int addObj(mbAPIRequestHandler obj, string strKey)
		{
			//Make sure we have enough space in the container
			if (nMapCount >= nMapSize)
			{
				grow();
			}

			objMap[nMapCount].o = obj;
			objMap[nMapCount].key = strKey;
			nMapCount++;

			return 0;
		}

		/// <summary>
		///  Adds an mbAPIRequestHandler object to the map container.
		/// </summary>
		/// <param name="obj">Map value</param>
		/// <returns>0 if successful</returns>
		public int addObj(mbAPIRequestHandler obj)
		{
			return addObj(obj, "");
		}

		/// <summary>
		/// Adds an IResponder object to the map container
		/// </summary>
		/// <param name="obj">Map value</param>
		/// <returns>0 if successful</returns>
		public int addObj(mbAPIResponseHandler obj)
		{
			return addObj(obj, "");
		}

		/// <summary>
		/// Returns the index of an object in the map with a given key
		/// </summary>
		/// <param name="strKey">Key value. The search is case sensitive</param>
		/// <returns>IResponder object index, -1 if not found</returns>
		public int findObj(string strKey)
		{
			if (strKey.Length == 0)
				return -1;

			return findNextObj(strKey, 0);
		}

		/// <summary>
		/// Returns the index of the next object in the map with a given key
		/// </summary>
		/// <param name="strKey">Key value. The search is case sensitive</param>
		/// <param name="nStart">Index to begin the search</param>
		/// <returns>IResponder object index, -1 if not found</returns>
		public int findNextObj(string strKey, double nStart)
		{
			int nRet = 0;
			int nIdx = 0;

			nRet = -1;
			bool bFound = false;

			if (strKey.Length == 0 || nStart < 0)
				return -1;

			nIdx = (int)nStart;

			for (; nIdx <= nMapCount; nIdx++)
			{
				if (objMap[nIdx].key == strKey)
				{
					bFound = true;
					break;
				}
			}

			if (bFound)
			{
				nRet = nIdx;
			}

			return nRet;
		}

		/// <summary>
		/// Removes an object from the map at a given index. 
		/// </summary>
		/// <param name="nIndex">The index to remove</param>
		/// <param name="bDestroy">Determines whether or not to destroy the object removed from the map. </param>
		/// <returns>
		/// 
		/// 			New number of objects in the map
		/// 			-1 if an error was met, this can happen when you remove from an out of map bound index or
		/// 			choose to destroy the object if it is null.
		/// 
		/// </returns>
		public int removeObj(int nIndex, bool bDestroy)
		{
			if (nIndex >= nMapCount || objMap[nIndex].o == null)
			{
				return -1;
			}

			//set the object to null
			if (bDestroy)
			{
				objMap[nIndex].o = null;
			}

			//clear out the key as well
			objMap[nIndex].key = "";
			int i = 0;

			//Move all the objects toward index zero. 
			i = nIndex;
			for (; i <= nMapCount - 1; i++)
			{
				//Fill in the gap.
				objMap[i].o = objMap[i + 1].o;
				//get the original key value
				objMap[i].key = objMap[i + 1].key;

				objMap[i + 1].o = null;
				//move it on
				objMap[i + 1].key = "";
			}

			objMap[i].o = null;
			objMap[i].key = "";

			nMapCount--;
			return nMapCount;
		}
		/// <summary>
		/// Removes an object from the map at a given index. 
		/// </summary>
		/// <param name="nIndex">The index to remove</param>
		/// <returns>
		/// 
		/// 			New number of objects in the map
		/// 			-1 if an error was met, this can happen when you remove from an out of map bound index or
		/// 			choose to destroy the object if it is null.
		/// 
		/// </returns>
		public int removeObj(int nIndex)
		{
			return removeObj(nIndex, false);
		}

		/// <summary>
		/// Find object in set triggered by a partial string match
		/// </summary>
		/// <param name="strKey"></param>
		/// <returns> Integer reprsenting index of found object or -1</returns>
		public int findObjInSet(string strKey)
		{
			return findNextObjInSet(strKey, 0);
		}

		/// <summary>
		/// Find object in set triggered by a patial string match
		/// </summary>
		/// <param name="strKey"></param>
		/// <param name="nStart"></param>
		/// <returns></returns>
		public int findNextObjInSet(string strKey, double nStart)
		{
			int nRet = 0;
			bool bPartialMatch = false;
			int nIdx = 0;
			string strNextKey;
			int nKeyLen = 0;

			nRet = -1;
			nKeyLen = strKey.Length;

			if (nKeyLen > 0 && nStart >= 0)
			{
				bPartialMatch = false;
				nIdx = (int)nStart;

				for (; nIdx <= nMapCount; nIdx++)
				{
					if (objMap[nIdx].key != null)
					{
						//need to adjust key size as not to index out of bounds 
						//because of the partial match it may not be the same length
						int nTotalLen = objMap[nIdx].key.Length;
						int nUpperBoundOk = Math.Min(nTotalLen, nKeyLen);
						strNextKey = objMap[nIdx].key.Substring(0, nUpperBoundOk);

						if (strNextKey == strKey)
						{
							bPartialMatch = true;
							break;
						}
					}
				}
				if (bPartialMatch)
				{
					nRet = nIdx;
				}
			}

			return nRet;
		}

		/// <summary>
		/// Returns the object in the map at a given index
		/// </summary>
		/// <param name="nIndex">Index to lookup</param>
		/// <returns>IResponder object at index</returns>
		public mbAPIResponseHandler getItem(int nIndex)
		{
			mbAPIResponseHandler obj = null;

			if (nIndex >= 0 && nIndex < nMapCount)
			{
				obj = (mbAPIResponseHandler)objMap[nIndex].o;
			}

			return obj;
		}

		/// <summary>
		/// Returns the object in the map at a given index
		/// </summary>
		/// <param name="nIndex">Index to lookup</param>
		/// <returns>IRequester object at index</returns>
		public mbAPIRequestHandler getRequestItem(int nIndex)
		{
			mbAPIRequestHandler obj = null;

			if (nIndex >= 0 && nIndex < nMapCount)
			{
				obj = (mbAPIRequestHandler)objMap[nIndex].o;
			}

			return obj;
		}

		/// <summary>
		/// Returns the CustomField Request object in the map at a given index
		/// </summary>
		/// <param name="nIndex">Index to lookup</param>
		/// <returns>IRequester object at index</returns>
		public CustomFieldAPIRequestHandler GetCustomFieldRequestItem(int nIndex)
		{
			CustomFieldAPIRequestHandler obj = null;

			if (nIndex >= 0 && nIndex < nMapCount)
			{
				obj = (CustomFieldAPIRequestHandler)objMap[nIndex].o;
			}

			return obj;
		}

		/// <summary>
		/// Returns the key associated with a given item
		/// </summary>
		/// <param name="nIndex">index to retreive the key for</param>
		/// <returns>String containing the key value</returns>
		public string getItemKey(int nIndex)
		{
			string key = string.Empty;

			if (nIndex >= 0 && nIndex < nMapCount)
			{
				key = objMap[nIndex].key;
			}

			return key;
		}

		/// <summary>
		/// Sets the internal pointer to 0. This allows you to previously map through the contents of the map 
		/// in a sequential fashion.
		/// </summary>
		public void reset()
		{
			nPos = 0;
		}

		/// <summary>
		/// Returns an object in the map from the location of the internal pointer. The internal pointer is incremented after each call to this function.
		/// The order starts with the first object added to the map.
		/// <see cref="reset"/>
		/// </summary>
		/// <returns>IResponder object in the map if successful. null if the internal pointer is past the last object in the map</returns>
		public object nextObj()
		{
			object obj = null;

			obj = objMap[nPos].o;
			nPos++;

			return obj;
		}

		/// <summary>
		/// Clears the internal container, releases the memory.
		/// </summary>
		public void clear()
		{
			// iterate through the container and NULL it
			int j = 0;
			for (int i = j; i <= nMapCount - 1; i++)
			{
				objMap[i].o = null;
				objMap[i].key = "";
			}

			nMapCount = 0;
		}


	}
}
