/*
 * Parses an XML text asset in one pass, mapping each element name under the root to a dictionary
 * of its attributes. Init loads the data, unregisters this object from SplashScreen, then calls
 * the callback, all before it returns.
 */
using UnityEngine;
using System.Xml;
using System.Collections.Generic;
using System;

public class UpgradeDetails : Singleton<UpgradeDetails>, IInitCallBack 
{
    public TextAsset UpgradeInfoXML;

    Dictionary<string, Dictionary<string, string>> UpgradeDetailsDict = new Dictionary<string,Dictionary<string,string>>();


    public void Init(Action callBack)
    {
        LoadUpgradeDetails();
        InitComplete();
        callBack();
    }

    private void InitComplete()
    {
        SplashScreen.UnRegisterSingleton(gameObject);
    }

    private void LoadUpgradeDetails()
    {
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.LoadXml(UpgradeInfoXML.text);

        // Index 1 is the second top-level node. It is the root element only when a node such as an
        // XML declaration comes before it.
        XmlNodeList rootNodes = xmlDoc.ChildNodes[1].ChildNodes;

        for (int i = 0; i < rootNodes.Count; i++)
        {
            Dictionary<string, string> upgradeDetail = new Dictionary<string, string>();

            XmlAttributeCollection attributesList = rootNodes[i].Attributes;

            for (int j = 0; j < rootNodes[i].Attributes.Count; j++)
            {
                upgradeDetail.Add(attributesList[j].Name, attributesList[j].Value);
            }

            // Two elements with the same name make Add throw and stop the load.
            UpgradeDetailsDict.Add(rootNodes[i].Name, upgradeDetail);
        }
    }

    public Dictionary<string,string> GetUpgradeDetails(string upgradeName)
    {
        // An unknown name throws KeyNotFoundException rather than returning null.
        return UpgradeDetailsDict[upgradeName];
    }
}
