/*
 * Localized text lookup: MyHash stores each table row's first column as the key and the rest as an
 * array, which getStr indexes by language code.
 */
using UnityEngine;
using System.Collections;

public class Language : MonoBehaviour
{
		public Language () {}
	
	static public string getStr(string key){
		
		return getStr(key, (LanguageCode)Constant.LANGUAGE);
	}

	static public string getStr(string key,LanguageCode code){

		string ret=null;
		try{
			string[] s=(string[])Data.h_data.hash[key];			
			ret=s [(int)code];
		} catch(System.Exception e){
			Debug.Log ("ERR key = "+key+"   "+e.Message);
		}


		return ret;
	}
	
}
public class MyHash {
	public System.Collections.Hashtable hash = new System.Collections.Hashtable();
	public MyHash(string[,] str){
		int len = str.GetLength(0);
		int len2 = str.GetLength(1)-1;
		for(int i=0;i<len;i++){

			string[] s = new string[len2];
			for(int j=0;j<len2;j++){
				s[j]=str[i,1+j];
			}

			hash.Add(str[i,0],s);
		}

	}

}
