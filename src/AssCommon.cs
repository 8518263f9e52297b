using UnityEngine;
using System.IO;
using System.Text;
using System;

/// <summary>
/// 路径。
/// </summary>
public class FilePath {

	/// <summary>
	/// 角色。
	/// </summary>
	public const string wing = "Prefabs/WingPlane/";
	/// <summary>
	/// 谜题。
	/// </summary>
	public const string puzzle = "Prefabs/Puzzle/";
	/// <summary>
	/// 敌人。
	/// </summary>
	public const string enemy = "Prefabs/Enemy/";
	/// <summary>
	/// 敌人子弹。
	/// </summary>
	public const string enemyBullet = "Prefabs/Bullet/Enemy/";
	/// <summary>
	/// 玩家子弹。
	/// </summary>
	public const string playerBullet = "Prefabs/Bullet/Player/";
	/// <summary>
	/// 声音。
	/// </summary>
	public const string sound = "Prefabs/Sound/";
	/// <summary>
	/// 特效。
	/// </summary>
	public const string effect = "Prefabs/Effect/";
	/// <summary>
	/// UI特效。
	/// </summary>
	public const string uiEffect = "Prefabs/UI/Effect/";
	/// <summary>
	/// 物件。
	/// </summary>
	public const string item = "Prefabs/Item/";
	/// <summary>
	/// 皮肤。
	/// </summary>
	public const string skin = "Prefabs/Skin/";
	/// <summary>
	/// 玩家主控制器。
	/// </summary>
	public const string player = "Prefabs/Player/";
	/// <summary>
	/// 武器预制件。
	/// </summary>
	public const string weapon = "Prefabs/Player/Weapon/";
	/// <summary>
	/// 飞行路径。
	/// </summary>
	public const string path = "Prefabs/Path";
	/// <summary>
	/// UI的FilePath。
	/// </summary>
	public const string ui = "Prefabs/UI/";
	/// <summary>
	/// NGUI的FilePath.
	/// </summary>
	public const string ngui = "NGUI/";
	/// <summary>
	/// 文字。
	/// </summary>
	public const string text = "Text/";
	/// <summary>
	/// 模式挑战。
	/// </summary>
	public const string challenge = "Prefabs/UI/Challenge/";

	/// <summary>
	/// 警告
	/// </summary>
	public const string waring = "Prefabs/UI/Waring/";

	/// <summary>
	/// 提示。
	/// </summary>
	public const string tip = "Prefabs/UI/Tip/";

	/// <summary>
	/// 新手教程
	/// </summary>
	public const string teach = "Prefabs/Teach/";
	/// <summary>
	/// 三选一UI界面文件路径
	/// </summary>
	public const string choose = "Prefabs/UI/Choose/";

	/// <summary>
	/// 每日任务
	/// </summary>
	public const string daily = "Prefabs/UI/Daily/";

	/// <summary>
	/// 辅助武器
	/// </summary>
	public const string assistWeapon = "Prefabs/Player/AssistWeapon/";

	/// <summary>
	/// 地图
	/// </summary>
	public const string map = "Prefabs/Map/";

	/// <summary>
	/// GUITexture预设
	/// </summary>
	public const string guiTexture = "Prefabs/GUITexture/";

}
public class Pack {

	private const string packName = "db.pak";

	private static FileStream fileStream;

	private static ASCIIEncoding encoding = new ASCIIEncoding();

	public static string[] files;
	private static int[] offsetArray;
	private static byte[] shortReader = new byte[2];
	private static byte[] intReader = new byte[4];
	private static byte[] strReader;

	/// <summary>
	/// 把pak包拷贝到持久化目录，存在则打开。
	/// </summary>
	public static void LoadPack() { 
		
		string path = GetPath() + packName;

		// The pak is copied only while the persistent folder has none, so a kept copy is never replaced.
		if (!File.Exists(path)) {
			FixedDB(GetPath(), packName);
		}

		// When the copy yields no file, the stream and the tables stay unset, and the Read methods
		// will then fail on a null stream.
		if (File.Exists(path)) {

			fileStream = File.OpenRead(path);
			
			OpenPack();
		}
	}

	/// <summary>
	/// The stream is closed but not cleared, so calling this again closes it again.
	/// </summary>
	public static void ClosePack() {
		if (fileStream != null) {
			fileStream.Close();
		}
	}

	/// <summary>
	/// Opens the pack.
	/// </summary>
	/// <returns>The file count, or -1 on a format error.</returns>
	private static int OpenPack() {
		// The header starts with a two-byte marker that must read as 'A'. On a mismatch nothing
		// else is read and files stays null.
		char flag = Convert.ToChar(Pack.ReadShort());
		if(flag!='A'){
			Debug.Log("file format error");
			return -1;
		}
		int count= Pack.ReadShort();
		files=new string[count];
		offsetArray=new int[count];	
		
		// All names come first, each one byte of length then ASCII text. Only after them come the
		// offsets, one four-byte int per file, so the two loops must keep this order.
		for(int i=0;i<count;i++){
			int nameLength=Pack.ReadByte();
			byte[] nameData=new byte[nameLength];
			fileStream.Read(nameData,0,nameLength);
			files[i]=encoding.GetString(nameData);
		}	
		
		for(int i=0;i<count;i++){
			offsetArray[i]=Pack.ReadInt();
		}
		
		return count;
	}

	/// <summary>
	/// Skip the specified index.
	/// </summary>
	/// <param name="index">Index.</param>
	public static void Skip(int index) {
		// Offsets are cumulative end positions, so an entry's size is its offset minus the
		// previous one. Offsets 10 then 25 mean entry 1 is 15 bytes. Seeking from Current assumes
		// the stream sits at the start of that entry.
		int oldOffset = (index == 0) ? 0 : offsetArray[index - 1];
		fileStream.Seek(offsetArray[index]-oldOffset, SeekOrigin.Current);
	}

	/// <summary>
	/// Copies the pak from the application package to the given path.
	/// </summary>
	private static void FixedDB(string appDBPath,string appDBPathName){
		
		Debug.Log("!File.Exists");
		
		// The pak is read from inside the APK with a jar:file URL. That path only resolves on
		// Android; the bytes are read once the request has finished.
		WWW loadDB = new WWW("jar:file://"+Application.dataPath+"!/assets/"+appDBPathName);
		while (!loadDB.isDone) {
		}
	
		Debug.Log("WriteAllBytes | " + loadDB.size + " | " + Application.dataPath);
		// A failed read writes no file.
		if (string.IsNullOrEmpty(loadDB.error)) {
			File.WriteAllBytes(appDBPath + appDBPathName,loadDB.bytes);
		}
		
	}

	/// <summary>
	/// Gets the path.
	/// </summary>
	/// <returns>The path.</returns>
	private static string GetPath() {
		string path = Application.dataPath + "/Plugins/Android/assets/";
		// The persistent folder is returned, since a file inside the APK can't be opened with
		// FileStream.
		path = Application.persistentDataPath + "/";
		return path;
	}

	public static short ReadShort() {
		fileStream.Read(shortReader, 0, 2);
		return ToShort(shortReader);
	}
	
	public static short ReadDebugShort() {
		fileStream.Read(shortReader, 0, 2);
		Debug.Log("ReadDebugShort");
		foreach(short i in shortReader) {
			Debug.Log("i = " + i);
		}
		return ToShort(shortReader);
	}

	private static short ToShort(byte[] shortReader) {
		// Big-endian: first byte is high. Bytes 0x01 0x02 give 258. The sum is cast to short, so
		// values over 32767 wrap negative.
		return (short)((shortReader[0] << 8) + shortReader[1]);
	}

	public static int ReadInt() {
		fileStream.Read(intReader, 0, 4);
		return ToInt(intReader);
	}

	public static int ReadDebugInt() {
		try {
			Debug.Log("ReadDebugInt");
			fileStream.Read(intReader, 0, 4);
			foreach(int i in intReader) {
				Debug.Log(i);
			}
		} catch(Exception e) {
			Debug.Log(e.ToString());
		}
		return ToDebugInt(intReader);
	}

	private static int ToInt(byte[] intReader) {
		int ret = 0;
		int len = intReader.Length;
		for (int i = 0; i < len; ++i) {
			// Big-endian, highest byte first. Bytes 00 00 01 02 give 1*256 + 2 = 258.
			ret += intReader[i] << ((len - i - 1) * 8) % 32;
		}
		return ret;
	}

	private static int ToDebugInt(byte[] intReader) {
		int ret = 0;
		int len = intReader.Length;
		for (int i = 0; i < len; ++i) {
			Debug.Log("intReader[" + i + "] = " + intReader[i]);
			ret += intReader[i] << ((len - i - 1) * 8) % 32;
			Debug.Log("len - i = " + (len - i) + ", move = " + (intReader[i] << (8 * (len - i))));
		}
		return ret;
	}

	public static string ReadString() {
		// Strings carry a two-byte big-endian length before the ASCII bytes. A length over 32767
		// reads as negative and fails when the array is allocated.
		short strLength = ReadShort();
		strReader = new byte[strLength];
		fileStream.Read(strReader, 0, strLength);
		return ToStr(strReader);
	}

	private static string ToStr(byte[] strReader) {
		return encoding.GetString(strReader);
	}

	public static byte ReadByte() {
		// Convert.ToByte throws at end of stream, where ReadByte returns -1.
		return Convert.ToByte(fileStream.ReadByte());
	}	
}
