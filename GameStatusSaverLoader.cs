/*
 * Saves and restores a snapshot of the running game (mode, level, score, save time and stage
 * outcome) as an encrypted file in Unity's persistent data folder. GameStatusData copies values
 * out of and back into UserDataController and LoadingController. The outer class turns that object
 * into an XML string with XmlSerializer, and EasySave writes and reads it by short file name, with
 * encryption enabled in the constructors. Saving takes BackupUserData then SaveGameStatusToFile;
 * resuming takes LoadGameStatusFromFile then RestoreUserData. Load and save report failure as
 * false and log the exception instead of throwing.
 */
using UnityEngine;
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Text;

/// <summary>
/// 保存级别状态
/// </summary>
public class GameStatusSaverLoader
{
    /// <summary>
    /// The full path is used only for the existence check and for deletion; EasySave itself is
    /// always given shortFileName.
    /// </summary>
    private string filePathName;
    private string shortFileName;
    /// <summary>
    /// A successful load replaces this with a new instance, so references held to the old object do
    /// not see the loaded values.
    /// </summary>
    public GameStatusData myData;

    /// <summary>
    /// 级别状态数据
    /// </summary>
    public class GameStatusData
    {
        public int nowModel;
        public UInt64 nowScore;
        public int nowLevel;
        public System.DateTime time;						// 保存时间
        public Boolean isStageSuccessed;					// 关卡成功与否

        /// <summary>
        /// XmlSerializer needs this public parameterless constructor to create instances while
        /// deserializing.
        /// </summary>
        public GameStatusData()
        {
        }

        /// <summary>
        /// 备份用户数据
        /// </summary>
        public void BackupUserData()
        {
            // 备份当前等级
            nowModel = LoadingController.paramInt;
            nowLevel = UserDataController.Instance.CurrentGameLevel;
            nowScore = UserDataController.Instance.CurrentGameScore;

            // The save time is stored in the file but is not read back by RestoreUserData.
            time = DateTime.Now;
        }

        /// <summary>
        /// 恢复用户数据
        /// </summary>
        public void RestoreUserData()
        {
            // 恢复数据
            UserDataController.Instance.CurrentGameLevel = this.nowLevel;
            UserDataController.Instance.CurrentGameScore = this.nowScore;
            // The level and score are also mirrored into LoadingController's static fields;
            // nowModel and time are not pushed back anywhere.
            LoadingController.currentLevel = this.nowLevel;
            LoadingController.totalScore = this.nowScore;
        }
    }

    #region Constructed and Deconstruct Methods

    /// <summary>
    /// 在动态目录下创建文件
    /// </summary>
    public GameStatusSaverLoader()
    {
        myData = new GameStatusData();
        filePathName = Application.persistentDataPath + "/" + "data.dat";
        shortFileName = "data.dat";

        // 设置加密
        EasySave.encryptionOn = true;
        // EasySave is configured through the type rather than through an instance, so every
        // constructor call resets these settings for all later EasySave use.
        EasySave.encryptionPassword = Const.FILE_ENCRYPT_PASSWD;
    }
    public GameStatusSaverLoader(string fileName)
    {
        myData = new GameStatusData();
        shortFileName = fileName;
        filePathName = Application.persistentDataPath + "/" + fileName;

        // 设置加密
        EasySave.encryptionOn = true;
        EasySave.encryptionPassword = Const.FILE_ENCRYPT_PASSWD;
    }
    #endregion

    /// <summary>
    /// 移除断点文件
    /// </summary>
    public void RemoveContinueFile()
    {
        FileInfo myFileInfo = new FileInfo(filePathName);
        // FileInfo.Delete does nothing when the file is absent, so calling this with no saved file
        // is harmless.
        myFileInfo.Delete();
    }

    /// <summary>
    /// 从磁盘类加载GameStatus，成功返回true，失败返回false
    /// </summary>
    /// <returns></returns>
    public Boolean LoadGameStatusFromFile()
    {
        // A missing file returns false before EasySave is ever called.
        if (!FileIsExistsAtPath(filePathName))
        {
            return false;
        }

        try
        {
            // Any exception from reading or from XML parsing lands in the catch below, leaving
            // myData as it was.
            string strData = EasySave.loadString(shortFileName);

            myData = (GameStatusData)DeserializeObject(strData);
        }
        catch (System.Exception e)
        {				// 加载状态失败
            Debug.LogError(e.Message);
            return false;
        }

        return true;
    }

    /// <summary>
    /// 把GameStatus保存到磁盘文件，成功返回true，失败返回false
    /// </summary>
    /// <returns></returns>
    public Boolean SaveGameStatusToFile(Boolean isStageEnd = false)
    {
        try
        {
            // The flag is written into myData before serializing, so it stays set on the object
            // even if the save then fails.
            myData.isStageSuccessed = isStageEnd;
            string strData = SerializeObject(myData);

            EasySave.saveString(strData, shortFileName);
        }
        catch (System.Exception e)
        {				// 保存状态失败
            Debug.LogError(e.Message);
            return false;
        }

        return true;
    }

    /// <summary>
    /// 检测文件是否存在
    /// </summary>
    /// <param name="fullFilePathName"></param>
    /// <returns></returns>
    private Boolean FileIsExistsAtPath(string fullFilePathName)
    {
        FileInfo myFileInfo = new FileInfo(fullFilePathName);
        if (myFileInfo.Exists)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// UTF8的byte [] 转化为 utf8字符串
    /// </summary>
    /// <param name="characters">The characters.</param>
    /// <returns></returns>
    private string UTF8ByteArrayToString(byte[] characters)
    {
        UTF8Encoding encoding = new UTF8Encoding();
        string pString = encoding.GetString(characters);

        return pString;
    }

    /// <summary>
    /// utf8字符串转化为byte []
    /// </summary>
    /// <param name="pXmlString">The p XML string.</param>
    /// <returns></returns>
    private byte[] StringToUTF8ByteArray(string pXmlString)
    {
        UTF8Encoding encoding = new UTF8Encoding();
        byte[] byteArray = encoding.GetBytes(pXmlString);

        return byteArray;
    }

    /// <summary>
    /// 序列化，把对象变成xml字符串
    /// </summary>
    /// <param name="pObject">要序列化的值</param>
    /// <returns></returns>
    private string SerializeObject(object pObject)
    {
        string XmlString = null;
        MemoryStream data = new MemoryStream();
        // The serializer is built for GameStatusData only, so Serialize throws for an object of
        // any other type.
        XmlSerializer xml = new XmlSerializer(typeof(GameStatusSaverLoader.GameStatusData));
        XmlTextWriter writer = new XmlTextWriter(data, Encoding.UTF8);

        xml.Serialize(writer, pObject);
        // The writer's base stream is the MemoryStream created above, so this cast reacquires it;
        // ToArray copies the whole contents regardless of position.
        data = (MemoryStream)writer.BaseStream;
        XmlString = UTF8ByteArrayToString(data.ToArray());

        return XmlString;
    }

    /// <summary>
    /// 反序列化，把xml字符串变成对象
    /// </summary>
    /// <param name="pXmlizedString">string</param>
    /// <returns></returns>
    private object DeserializeObject(string pXmlizedString)
    {
        XmlSerializer xs = new XmlSerializer(typeof(GameStatusSaverLoader.GameStatusData));

        // The string is turned back into UTF-8 bytes so the serializer can read it from a stream;
        // LoadGameStatusFromFile casts the result.
        MemoryStream memoryStream = new MemoryStream(StringToUTF8ByteArray(pXmlizedString));

        return xs.Deserialize(memoryStream);
    }
}
