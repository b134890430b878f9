/*
 * Packs every file under Assets/zip, including subfolders, into DownLoad/File.zip when the
 * component starts. GetFileList gathers the paths recursively, and Zip writes each file as one
 * entry with its size and CRC set before its data.
 */
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using ICSharpCode.SharpZipLib.Checksum;
using ICSharpCode.SharpZipLib.Zip;


public class UpLoad : MonoBehaviour {

	private const string dir_res = "Assets/zip";
	public static string m_sFileLocation = string.Empty;	

	// The path is read in Awake: Unity refuses it while the component is being built.
	void Awake () {
		m_sFileLocation = Application.persistentDataPath;
	}

	void Start () {

		Zip();

	}
	
	/// <summary>
	/// Returns this folder's files first, then each subfolder's in turn, rebuilding the array by
	/// copying for every non-empty subfolder.
	/// </summary>
	private string[] GetFileList(string path){
		string[] files = Directory.GetFiles(path);
		string[] directories = Directory.GetDirectories(path);
		
		
		if(directories.Length > 0)
		{
			foreach(string folder in directories)
			{
				string[] tmpList = GetFileList(folder);
				
				if(tmpList.Length > 0)
				{
					int originalLength	= files.Length;
					
					string[] fullList	= new string[originalLength + tmpList.Length];
					
					files.CopyTo(fullList, 0);
					
					for(int i = 0; i < tmpList.Length; i++)
					{
						fullList[originalLength + i] = tmpList[i];	
					}
					
					files	= fullList;
				}
			}
		}
		
	return files;	
	}

	private void Zip(){

		string dir = dir_res;
		string[] addresses = GetFileList(dir);
		
		Debug.Log("######### file len = " + addresses.Length);
		
		Crc32 crc = new Crc32();

		// The path is relative to the working directory; File.Create throws if the DownLoad folder
		// does not exist.
		ZipOutputStream outputStream = new ZipOutputStream(File.Create("DownLoad/File.zip"));
		
		// Deflate level 6 on the library's 0–9 scale.
		outputStream.SetLevel(6);
		
		foreach(var address in addresses )
		{
			
			FileStream fileStream = File.OpenRead(address);			
			// The whole file is read into memory so its CRC and size can go on the entry before
			// the data is written.
			byte[] datas = new byte[fileStream.Length];
			fileStream.Read(datas, 0, datas.Length);
			
			// Entry names are paths with "Assets/zip" removed, so they keep a leading separator,
			// such as "/a.png" or "\a.png" depending on the platform.
			ZipEntry entry = new ZipEntry(address.Replace(dir, string.Empty));
			entry.DateTime = System.DateTime.Now;
			entry.Size = fileStream.Length;
			
			fileStream.Close();
			crc.Reset();
			crc.Update(datas);
			
			entry.Crc = crc.Value;
			
			outputStream.PutNextEntry(entry);	
			
			outputStream.Write(datas, 0, datas.Length);			
		}
		outputStream.Finish();
		outputStream.Close();
		
		Debug.Log("######### Complete!!!! ############");
	}
}
