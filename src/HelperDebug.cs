/*
 * Static helpers that log string arrays, lists, any collection or GameObject positions to the
 * Unity console. It also holds a parser that turns a separated RGBA string into a Color.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using System.Globalization;

public static class HelperDebug
{
	 //Un tableau de String
	public static void printTab(string[] tab)
	{
		for (int i = 0; i < tab.Length; i++)
		{
			Debug.Log(tab[i]);
		}
	}

	//Une liste de string
	public static void printList(List<string> liste)
	{
		Debug.Log("--------------");
		for (int i = 0; i < liste.Count; i++)
		{
			Debug.Log(liste[i]);
		}
		Debug.Log("--------------");
	}

	//Une collection generique
	public static void printCollection<T>(IEnumerable<T> col)
	{
		foreach (T item in col)
		{
			Debug.Log(item);
		}
	}

	//Une liste de GameObject (avec la position)
	public static void printMoveFromGameObject(List<GameObject> objs){
		string str = "";
		foreach(GameObject  g in objs){
			Vector3 pos = g.transform.position;
			str +="Nom : "+g.name+" | x : "+pos.x+" ; y : "+pos.y+" ; z : "+pos.z+"\n";
		}
		str+="-------------------------------------";
		Debug.Log(str);
	}

	#region Parsing Methods
	//Utilitaires de Parsing
	public static Color getColor(string tmpColor,char split){
		// At least four parts are expected; fewer make the indexing below throw, and extra parts
		// are ignored.
		string [] tmpSplitColors = tmpColor.Split(split);
		float tmpx = 0.0f;
		// Invariant culture parses "0.5" the same on any device locale. A part that fails to parse
		// leaves that channel at 0, so "1,x,0,1" gives opaque red.
		float.TryParse(tmpSplitColors[0],NumberStyles.Float , CultureInfo.InvariantCulture ,out tmpx);
		float tmpy= 0.0f;
		float.TryParse(tmpSplitColors[1],NumberStyles.Float , CultureInfo.InvariantCulture ,out tmpy);
		float tmpz = 0.0f;
		float.TryParse(tmpSplitColors[2],NumberStyles.Float , CultureInfo.InvariantCulture ,out tmpz);
		float tmpw = 0.0f;
		float.TryParse(tmpSplitColors[3],NumberStyles.Float , CultureInfo.InvariantCulture ,out tmpw);
		Color tmpColorsResult = new UnityEngine.Color(tmpx,tmpy,tmpz,tmpw);
		return tmpColorsResult;
	}
	#endregion
}
