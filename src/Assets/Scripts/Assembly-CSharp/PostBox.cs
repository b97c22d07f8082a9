/*
 * Moves mail entries between AppData.liPosts, keyed by DateTime, and the static PostDatas
 * container, keyed by timestamp strings, and stores that container. Each save first calls
 * GetDataFromPosts, and each load ends with SetPostsFromData. Both of those steps drop posts that
 * are already received or whose MaxTime is at or before GameTime.Now. Storage is an XML file, a
 * base64 BinaryFormatter string kept through AppData.SaveString, or an older binary file read by
 * Load_PrevBin, and both binary reads go through PostDatasBinder.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Xml.Serialization;
using JsonFx.Json;
using UnityEngine;

public class PostBox : MonoBehaviour
{
	[Serializable]
	[XmlRootAttribute("PostDatas")]
	public class PostDatas
	{
		[Serializable]
		public class PostData
		{
			public int nIdx;

			public bool bRecv;

			public string RecvTime;

			public string strSender;

			public string strReciver;

			public string strBody;

			public string MaxTime;

			public string present;

			/// <summary>
			/// Both time fields default to default(DateTime), written in the same format as the
			/// list keys. A post whose MaxTime is never set is therefore at or before GameTime.Now
			/// and is dropped by GetDataFromPosts and SetPostsFromData.
			/// </summary>
			public PostData()
			{
				DateTime RecvTime;
				RecvTime = default(DateTime);
				this.RecvTime = RecvTime.ToString("yyyy-MM-dd HH:mm:ss");
				strSender = string.Empty;
				strReciver = string.Empty;
				strBody = string.Empty;
				DateTime MaxTime;
				MaxTime = default(DateTime);
				this.MaxTime = MaxTime.ToString("yyyy-MM-dd HH:mm:ss");
				present = string.Empty;
			}
		}

		/// <summary>
		/// Keys use the "yyyy-MM-dd HH:mm:ss" format, whose text order matches time order, so the
		/// sorted list stays chronological; SortedList.Add throws ArgumentException on a duplicate
		/// key.
		/// </summary>
		public SortedList<string, PostData> liPosts = new SortedList<string, PostData>();
	}

	private sealed class PostDatasBinder : SerializationBinder
	{
		public override Type BindToType(string assemblyName, string typeName)
		{
			Type type = Type.GetType($"{typeName}, {assemblyName}");
			// A type that can't be resolved is rejected the same way as a disallowed one, so
			// deserialization stops with SerializationException.
			if (type == null || !IsAllowed(type))
			{
				throw new SerializationException("Unexpected type in post data: " + typeName);
			}
			return type;
		}

		private static bool IsAllowed(Type type)
		{
			if (type.IsArray)
			{
				return IsAllowed(type.GetElementType());
			}
			if (type == typeof(PostDatas) || type == typeof(PostDatas.PostData) || type == typeof(string) || type.IsPrimitive)
			{
				return true;
			}
			// Generic collections from the core library or from SortedList's assembly pass only if
			// every type argument passes too, e.g. SortedList<string, PostData> passes because
			// string and PostData do.
			if ((type.Assembly == typeof(object).Assembly || type.Assembly == typeof(SortedList<,>).Assembly) && type.Namespace == "System.Collections.Generic")
			{
				foreach (Type argument in type.GetGenericArguments())
				{
					if (!IsAllowed(argument))
					{
						return false;
					}
				}
				return true;
			}
			return false;
		}
	}

	private string strFile_xml = "/PostDatas.xml";

	private string strFile_bin = "/PostDatas.pst";

	/// <summary>
	/// Shared by all PostBox instances; each successful load replaces the reference with the
	/// deserialized object.
	/// </summary>
	public static PostDatas datas = new PostDatas();

	private void Start()
	{
		UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
	}

	public void GetDataFromPosts()
	{
		datas.liPosts.Clear();
		foreach (KeyValuePair<DateTime, PostDatas.PostData> liPost in AppData.liPosts)
		{
			DateTime dtNow = GameTime.Now;
			DateTime dtMax = DateTime.Parse(liPost.Value.MaxTime);
			// Keeps a post only while it is unreceived and not yet expired; the key format cuts
			// each timestamp to whole seconds.
			if (!(dtNow >= dtMax) && !liPost.Value.bRecv)
			{
				datas.liPosts.Add(liPost.Key.ToString("yyyy-MM-dd HH:mm:ss"), liPost.Value);
			}
		}
	}

	public void SetPostsFromData()
	{
		AppData.liPosts.Clear();
		foreach (KeyValuePair<string, PostDatas.PostData> liPost in datas.liPosts)
		{
			DateTime key = DateTime.Parse(liPost.Key);
			if (!AppData.liPosts.ContainsKey(key))
			{
				AppData.liPosts.Add(key, liPost.Value);
			}
			PostDatas.PostData value = liPost.Value;
			DateTime dtNow = GameTime.Now;
			DateTime dtMax = DateTime.Parse(value.MaxTime);
			// Expired or received posts are removed right after being added, so AppData.liPosts
			// ends up holding only live posts.
			if (dtNow >= dtMax || liPost.Value.bRecv)
			{
				AppData.liPosts.Remove(key);
			}
		}
	}

	public void Save_XML()
	{
		GetDataFromPosts();
		XmlSerializer xmlSerializer = new XmlSerializer(typeof(PostDatas));
		// FileMode.Create truncates an existing file, so each save replaces the whole previous
		// list.
		FileStream stream = new FileStream(Application.persistentDataPath + strFile_xml, FileMode.Create);
		StreamWriter textWriter = new StreamWriter(stream, Encoding.UTF8);
		xmlSerializer.Serialize(textWriter, datas);
		textWriter.Flush();
		stream.Close();
	}

	public void Load_XML()
	{
		// A missing file leaves both datas and AppData.liPosts unchanged.
		if (File.Exists(Application.persistentDataPath + strFile_xml))
		{
			XmlSerializer xmlSerializer = new XmlSerializer(typeof(PostDatas));
			FileStream stream = new FileStream(Application.persistentDataPath + strFile_xml, FileMode.Open);
			StreamReader textReader = new StreamReader(stream, Encoding.UTF8);
			datas = (xmlSerializer.Deserialize(textReader) as PostDatas);
			stream.Close();
			SetPostsFromData();
		}
	}

	public void Save_Bin()
	{
		GetDataFromPosts();
		BinaryFormatter binaryFormatter = new BinaryFormatter();
		MemoryStream memoryStream = new MemoryStream();
		binaryFormatter.Serialize(memoryStream, datas);
		AppData.SaveString("LittleMageUserPost", Convert.ToBase64String(memoryStream.GetBuffer()));
	}

	public void Load_Bin()
	{
		string s = AppData.LoadString("LittleMageUserPost");
		// A missing or empty stored string leaves the current data unchanged.
		if (!string.IsNullOrEmpty(s))
		{
			BinaryFormatter binaryFormatter = new BinaryFormatter();
			// The binder is attached before Deserialize so every type named in the stream is
			// checked by PostDatasBinder.
			binaryFormatter.Binder = new PostDatasBinder();
			MemoryStream stream = new MemoryStream(Convert.FromBase64String(s));
			datas = (binaryFormatter.Deserialize(stream) as PostDatas);
			SetPostsFromData();
		}
	}

	public void Load_PrevBin()
	{
		if (File.Exists($"{Application.persistentDataPath}/{strFile_bin}"))
		{
			BinaryFormatter binaryFormatter = new BinaryFormatter();
			binaryFormatter.Binder = new PostDatasBinder();
			FileStream stream = new FileStream($"{Application.persistentDataPath}/{strFile_bin}", FileMode.Open);
			datas = (binaryFormatter.Deserialize(stream) as PostDatas);
			stream.Close();
			SetPostsFromData();
		}
	}

	public static void Clear(string _filename = "PostDatas.pst")
	{
		// Removes the stored binary copy and the in-memory mail list; the static datas container
		// is left as it was.
		AppData.ReSetString("LittleMageUserPost");
		AppData.liPosts.Clear();
	}
}
