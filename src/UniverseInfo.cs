/*
 * Parses an XML text asset into a lookup keyed by each child element's id, holding its heading
 * attribute and inner text. Init stores the callback and starts a coroutine that parses across
 * several frames. When parsing ends, the coroutine calls the callback and unregisters this object
 * from SplashScreen. GetInfo returns null for any id not yet added.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Xml;
using System.Collections.Generic;

public class UniverseInfo : Singleton<UniverseInfo>, IInitCallBack
{
    public TextAsset UniverseInfoXML;

    //Init
    string id;
    private Action initcallback;

    //Details
    Dictionary<string, Dictionary<string, string>> InfoDictionary = new Dictionary<string, Dictionary<string, string>>();

    public void Init(Action callBack)
    {
        initcallback = callBack;
        StartCoroutine(LoadInfo());
    }

    private void InitComplete()
    {
        initcallback();
        SplashScreen.UnRegisterSingleton(gameObject);
    }

    IEnumerator LoadInfo()
    {
		XmlDocument xmlDoc = new XmlDocument();		
        xmlDoc.LoadXml(UniverseInfoXML.text);

		XmlNodeList infoNodes = xmlDoc.DocumentElement.ChildNodes;

        // Each child needs id and heading attributes. A repeated id keeps its first entry.
        for (int i = 0; i < infoNodes.Count; i++)
        {         
            id = infoNodes[i].Attributes["id"].Value;

            //If the ID Doesn't already exist create one with dictionary
            if (!InfoDictionary.ContainsKey(id))
            {
                InfoDictionary.Add(id,new Dictionary<string,string>());

                InfoDictionary[id].Add("Heading",infoNodes[i].Attributes["heading"].Value);
                InfoDictionary[id].Add("Info",infoNodes[i].InnerText);

               
            }

            //Yield every 5 nodes
            if (i % 5 == 0) yield return null;

        }

        InitComplete();
    }

    public Dictionary<string,string> GetInfo(string id)
    {
        if (InfoDictionary.ContainsKey(id))
        {
             return InfoDictionary[id];
        }

        return null;
    }
   
   
}
