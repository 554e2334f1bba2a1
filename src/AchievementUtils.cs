/*
 * Loads the achievement definitions from an XML text asset under Resources and returns only the
 * container's data list; earned flags are never read from the file, because the serializer ignores
 * them.
 */
using UnityEngine;
using System.IO;
using System.Xml.Serialization;
using System.Collections.Generic;

public static class AchievementUtils
{
	public static List<AchievementData> LoadAchievementCollection(string path)
	{
		XmlSerializer serializer = new XmlSerializer(typeof(AchievementDataContainer));
		TextAsset asset = Resources.Load(path, typeof(TextAsset)) as TextAsset;
		MemoryStream xmlDataStream = new MemoryStream(asset.bytes);
		AchievementDataContainer collection = serializer.Deserialize(xmlDataStream) as AchievementDataContainer;
		xmlDataStream.Close();
		
		Debug.Log("FileUtils: Loaded " + path);
		return collection.dataList;
	}
}
