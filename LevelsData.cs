/*
 * Keeps a list of per-level records (model, level, score, star, timestamp) and stores it as XML
 * through EasySave with encryption switched on. Both constructors point the instance at a file
 * name and load it right away. InitLevelData then checks for the file. If it is missing, it seeds
 * 3 models × 120 levels with zero scores and saves. Updates through SetNewItem stay in memory
 * until SaveDataToFile writes the whole list again.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class LevelsData {
		public class dataItem{
			public int model;
			public int level;
			public ulong score;
			public int star; 
			public DateTime time;

			/// <summary>
			/// XmlSerializer needs this parameterless constructor. On load, the stored time field
			/// replaces the DateTime.Now set here.
			/// </summary>
			public dataItem(){
				model = 0;
				level = 0;
				score = 0;
				star = 0;
				time = DateTime.Now;
			}
			public dataItem (int m, int l, ulong s, int t) {
					model = m;
					level = l;
					score = s;
					star = t;
					time = DateTime.Now;
			}

			/// <summary>
			/// XmlSerializer skips these get-only properties, so only the public fields reach the
			/// file.
			/// </summary>
			public int getModel {
				get { return model; }
			}

			public int getLevel {
				get { return level; }
			}

			public ulong getScore {
				get { return score; }
			}

			public int getStar {
				get { return star; }
			}

			public DateTime GetTime {
				get { return time; }
			}
			
			public string Description(){
				return ("model=" + model + "score=" + score + " level=" + level + " star=" + star);
			}
		}

		private string filePathName = "";
		private string shortFileName="";
		private List<dataItem> myList = new List<dataItem> ();

		public LevelsData () {
				filePathName = Application.persistentDataPath + "/levelsdata.dat";
				shortFileName="levelsdata.dat";
				// These encryption settings are static on EasySave, so they apply to every later
				// EasySave call, not just this instance.
				EasySave.encryptionOn = true;
    			EasySave.encryptionPassword = Const.FILE_ENCRYPT_PASSWD;
				LoadDataFromFile();
		}

		public LevelsData(string fileName) {
			shortFileName=fileName;
				filePathName = Application.persistentDataPath + "/"+fileName;
				EasySave.encryptionOn = true;
    			EasySave.encryptionPassword = Const.FILE_ENCRYPT_PASSWD;
				LoadDataFromFile();
		}

		public List<dataItem> MyList {
			get { return myList; }
			set { myList = value; }
		}
	

		/// <summary>
		/// InitDataWithFileName returns false only when no file exists, and it has already saved
		/// the current list by then. The 360 seeded items are added after any items already in the
		/// list, then saved again.
		/// </summary>
		public void InitLevelData(){
			if (InitDataWithFileName() == false) {
				for ( int i = 0; i < 3; i++ ) {
						ulong score = 0;
						for ( int j = 0; j < 120; j++ ) {
							AddNewItem( i, j, score, 0 );
						}
				}

				SaveDataToFile();
			}
		}

	/// <summary>
	/// The argument is used as a list position, not matched against the level field. In the seeded
	/// layout, model 1 level 5 sits at position 1*120+5 = 125. Out-of-range positions give null.
	/// </summary>
	public dataItem GetDataItem(int level ){
			dataItem ret = null;
			if( MyList != null && MyList.Count > level ) {
				ret  = MyList[level];
		}
		
			return ret;	
	}

	private bool FileIsExistsAtPath (string fullFilePathName) {
			FileInfo f = new FileInfo (fullFilePathName);
			if (f.Exists) {
				return true;
			}
			return false;
	}

	public void AddNewItem (int model, int level, ulong score, int star) {
			dataItem myItem = new dataItem( model, level, score, star );
			MyList.Add (myItem);
	}

	/// <summary>
	/// Every item matching both model and level is updated, and nothing happens when none match.
	/// The level &lt; Count check compares a level number with the list size. Changes are not saved
	/// here.
	/// </summary>
	public void SetNewItem(int model, int level, ulong score, int star ) {
			int myListCount = MyList.Count;
			if( level < myListCount ) {
				for (int i = 0; i < myListCount; i++) {
						if (MyList [i].model == model && MyList [i].level == level) {
							MyList [i].score = score;
							MyList [i].star = star;
						}
				}
			}
	}

	/// <summary>
	/// A non-empty name changes the target for all later saves and loads by this instance.
	/// </summary>
	public bool SaveDataToFile (string fileName="") {
			if ("" != fileName) {
				filePathName = Application.persistentDataPath + "/"+fileName;
				shortFileName = fileName;
			}
			return CreateNewDataToFile( );
	}
	
	/// <summary>
	/// The result reports only whether the file existed, not whether it loaded. If loading fails,
	/// the current in-memory list overwrites the file.
	/// </summary>
	public bool InitDataWithFileName( ) {
			bool ret = false;
			ret = FileIsExistsAtPath( filePathName );
			if (ret == true) {
				if (LoadDataFromFile() == false) {
					CreateNewDataToFile();
				}
			}
			else {
					CreateNewDataToFile();
			}
		 
		return ret;
	}
	
	//xml serialize and deserialize
	string UTF8ByteArrayToString(byte[] characters) {
		
		UTF8Encoding encoding = new UTF8Encoding();
		string constructedString = encoding.GetString(characters);
		return (constructedString);
	}
	
 	byte[] StringToUTF8ByteArray(string pXmlString) {
		UTF8Encoding encoding = new UTF8Encoding();
		byte[] byteArray = encoding.GetBytes(pXmlString);
		return byteArray;
	}
 	
	// Here we serialize our list of data items
	string SerializeObject(object pObject) {
	 	string XmlizedString = null;
	  	MemoryStream memoryStream = new MemoryStream();
	  	XmlSerializer xs = new XmlSerializer(typeof(List<dataItem>));
	  	XmlTextWriter xmlTextWriter = new XmlTextWriter (memoryStream, Encoding.UTF8);
	  	xs.Serialize(xmlTextWriter, pObject);
	  	memoryStream = (MemoryStream)xmlTextWriter.BaseStream;
	  	XmlizedString = UTF8ByteArrayToString(memoryStream.ToArray());
	  	return XmlizedString;
	}

	// Here we deserialize it back into its original form
	object DeserializeObject(string pXmlizedString) {
	 	XmlSerializer xs = new XmlSerializer(typeof(List<dataItem>));
	  	MemoryStream memoryStream = new MemoryStream(StringToUTF8ByteArray(pXmlizedString));
	  	return xs.Deserialize(memoryStream);
	}

	private bool CreateNewDataToFile( ) {
	  	try {
	  		string XmlString = SerializeObject(MyList);
			EasySave.saveString(XmlString, shortFileName);
	  	} catch (Exception ex) {
	   		Debug.LogError (ex.Message);
	   		return false;
	  	}

	  	return true;
	}
	
	/// <summary>
	/// If deserializing fails, MyList keeps its previous contents and false is returned.
	/// </summary>
	private bool LoadDataFromFile () {
		string loadedData = EasySave.loadString(shortFileName);
		try {
			MyList = (List<dataItem>)DeserializeObject(loadedData);
		} catch (Exception ex) {
			Debug.LogError (ex.Message);
			return false;
		}
	 
		return true;
	}
	
}
