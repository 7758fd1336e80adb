/*
 * Keeps a capped high-score list in memory, sorted by descending score, and stores it as XML text
 * through EasySave under a short file name with encryption on. Constructors set the names and cap
 * and load at once; AddNewRecord and DelRecordByIndex change only memory, so SaveDataToFile must
 * be called to persist them. Load failures are logged and leave the current list in place.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Text;
using UnityEngine;

public class SyvolinLocalLeaderboard
{
	/// <summary>
	/// One entry; public fields and the parameterless constructor let XmlSerializer write and
	/// rebuild it.
	/// </summary>
	public class LeaderboardItemRecord
	{
		public UInt64 userScore;
		public string userName;
		public DateTime submitTime;

		public LeaderboardItemRecord ()
		{
			userScore = 0;
			userName = String.Empty;
			submitTime = DateTime.Now;
		}

		public LeaderboardItemRecord (UInt64 s, string n)
		{
			userScore = s;
			userName = n;
			submitTime = DateTime.Now;
		}

		public UInt64 GetScore {
			get {
				return userScore;
			}
		}

		public string GetName {
			get {
				return userName;
			}
		}

		public DateTime GetTime {
			get {
				return submitTime;
			}
		}

		public string Description ()
		{
			return "score=" + userScore + " name=" + userName + " time=" + submitTime;
		}

	};

	public class ItemRecordComparer : IComparer<SyvolinLocalLeaderboard.LeaderboardItemRecord>
	{
		public int Compare (SyvolinLocalLeaderboard.LeaderboardItemRecord a, SyvolinLocalLeaderboard.LeaderboardItemRecord b)
		{
			// Compares b to a so sorting puts higher scores first; equal scores keep no set order,
			// since List.Sort is not stable.
			return b.userScore.CompareTo (a.userScore);
		}
	};


	private string filePathName;
	private string shortFileName;
	private int maxRecordCount = 20;
	private List<LeaderboardItemRecord> myList = new List<LeaderboardItemRecord> ();

	public List<LeaderboardItemRecord> MyList {
		get {
			return myList;
		}
		set {
			myList = value;
		}
	}

	public SyvolinLocalLeaderboard ()
	{
		filePathName = Application.persistentDataPath + "/data.dat";
		shortFileName = "data.dat";
		maxRecordCount = 20;

		// These are static EasySave settings, so every leaderboard constructed sets them for all
		// later EasySave calls.
		EasySave.encryptionOn = true;// Set to TRUE to enable encryption for saving, all strings loaded with easy load will be encrypted
		EasySave.encryptionPassword = Const.FILE_ENCRYPT_PASSWD; // When encryption is on we can set the password we want to encrypt with, if not set we will use a default password

		LoadDataFromFile ();

	}

	public SyvolinLocalLeaderboard (string fileName, int maxItemCount = 20)
	{
		shortFileName = fileName;
		filePathName = Application.persistentDataPath + "/" + fileName;
		maxRecordCount = maxItemCount;

		EasySave.encryptionOn = true;// Set to TRUE to enable encryption for saving, all strings loaded with easy load will be encrypted
		EasySave.encryptionPassword = Const.FILE_ENCRYPT_PASSWD; // When encryption is on we can set the password we want to encrypt with, if not set we will use a default password

		LoadDataFromFile ();

	}



	public UInt64 GetScoreByIndex (int index)
	{
		UInt64 ret = 0;

		// Indexes at or past the end return 0.
		if (null != MyList && MyList.Count > index) {
			ret = MyList [index].GetScore;
			Debug.Log ("Score1=" + ret);
		} else {
			Debug.Log ("Score2=" + ret);

			ret = 0;
		}

		return ret;
	}

	private bool FileIsExistsAtPath (string fullFilePathName)
	{
		FileInfo fileInfo = new FileInfo (fullFilePathName);

		if (fileInfo.Exists) {
			return true;
		}

		return false;
	}


	/// <summary>
	/// Returns the index of the first stored score strictly below score, else -1, even when the
	/// list has room; e.g. with [500, 300], 400 gives 1 and 300 gives -1.
	/// </summary>
	public int GetRankWithScore (UInt64 score)
	{

		int count = MyList.Count;
		for (int i = 0; i < count; i++) {
			if (score > MyList [i].GetScore) {
				return i;
			}
		}

		return -1;
	}

	/// <summary>
	/// Appends, sorts, then trims past maxRecordCount; e.g. with 20 entries, a new score lower than
	/// all lands at index 20 and is removed at once.
	/// </summary>
	public void AddNewRecord (UInt64 score, string name = "")
	{
		MyList.Add (new LeaderboardItemRecord (score, name));
		MyList.Sort (new ItemRecordComparer ());

		if (MyList.Count > maxRecordCount) {
			MyList.RemoveRange (maxRecordCount, MyList.Count - maxRecordCount);
		}
	}

	public void DelRecordByIndex (int idx)
	{

		if (idx < MyList.Count) {
			MyList.RemoveAt (idx);
		}

		MyList.Sort (new ItemRecordComparer ());
	}

	public bool SaveDataToFile (string fileName = "")
	{
		
		// An empty name keeps the current file.
		if (string.Empty != fileName) {
			// Both names change, so later saves and existence checks use the new file.
			filePathName = Application.persistentDataPath + "/" + fileName;
			shortFileName = fileName;
		}

		return CreateNewDataToFile ();
	}


	/// <summary>
	/// Returns whether the file existed, not whether it loaded; a missing or unreadable file is
	/// overwritten with the current list.
	/// </summary>
	public bool InitDataWithFileName ()
	{
		bool bret = false;
		bret = FileIsExistsAtPath (filePathName);
		if (true == bret) {
			if (false == LoadDataFromFile ())
				CreateNewDataToFile ();
		} else {
			CreateNewDataToFile ();
		}

		return bret;
	}

	private string UTF8ByteArrayToString (byte[] characters)
	{
		
		UTF8Encoding encoding = new UTF8Encoding ();
		string constructedString = encoding.GetString (characters);
		return (constructedString);
	}
	
	private byte[] StringToUTF8ByteArray (string pXmlString)
	{
		UTF8Encoding encoding = new UTF8Encoding ();
		byte[] byteArray = encoding.GetBytes (pXmlString);
		return byteArray;
	}
	
	/*序列化对象为字符串*/
	private string SerializeObject (object pObject)
	{
		string XmlizedString = null;
		MemoryStream memoryStream = new MemoryStream ();
		// The serializer is built for the list type, so pObject must be a List of records.
		XmlSerializer xs = new XmlSerializer (typeof(List<LeaderboardItemRecord>));
		XmlTextWriter xmlTextWriter = new XmlTextWriter (memoryStream, Encoding.UTF8);
		xs.Serialize (xmlTextWriter, pObject);
		memoryStream = (MemoryStream)xmlTextWriter.BaseStream;
		XmlizedString = UTF8ByteArrayToString (memoryStream.ToArray ());
		return XmlizedString;
	}
	
	/*反序列化为对象*/
	private object DeserializeObject (string pXmlizedString)
	{
		XmlSerializer xs = new XmlSerializer (typeof(List<LeaderboardItemRecord>));
		MemoryStream memoryStream = new MemoryStream (StringToUTF8ByteArray (pXmlizedString));
		XmlReaderSettings readerSettings = new XmlReaderSettings ();
		// A null resolver stops the reader from fetching external DTDs or entities named in the
		// stored text.
		readerSettings.XmlResolver = null;
		return xs.Deserialize (XmlReader.Create (memoryStream, readerSettings));
	}


	/// <summary>
	/// Any exception from serializing or saving is logged and reported as false.
	/// </summary>
	private bool CreateNewDataToFile ()
	{

		try {
			EasySave.saveString (SerializeObject (MyList), shortFileName); 
		} catch (Exception e) {
			Debug.LogError (e.Message);
			return false;

		}
		return true;


	}

	private bool LoadDataFromFile ()
	{

		// The assignment happens only on success, so a failed load keeps the previous list, which
		// is empty right after construction.
		string getString = EasySave.loadString (shortFileName);
		try {
			MyList = (List<LeaderboardItemRecord>)DeserializeObject (getString);
		} catch (Exception e) {
			Debug.LogError (e.Message);
			return false;
		}
		return true;
	}

}
