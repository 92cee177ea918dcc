/*
 * Holds one workspace: its name, language and two ordered lists of map source names, "MyMaps" and
 * "MyHouse". LoadUp fills these from the node's name and lang attributes and from the MapName
 * children under MyMapsMapSources and MyHouseMapSources. The Has methods and DefaultSource then
 * query the lists.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using log4net;

namespace Obridor.Shared.MapSource
{
    public class WorkspaceDefinition
    {
        private static readonly ILog log = LogManager.GetLogger("MapSource");

        public WorkspaceDefinition()
        {
        }

        private string _name = string.Empty;
        private string _lang = string.Empty;

        private List<string> _myMapsMapSources = new List<string>();
        private List<string> _myHouseMapSources = new List<string>();

        public string Name
        {
            get { return this._name; }
            set { this._name = value; }
        }

        public string Language
        {
            get { return this._lang; }
            set { this._lang = value; }
        }

        /// <summary>
        /// The getter returns the live list, so changes made by callers change this workspace.
        /// </summary>
        public List<string> MyMapsMapSources
        {
            get { return this._myMapsMapSources; }
            set { this._myMapsMapSources = value; }
        }
        /// <summary>
        /// The match ignores case by lowercasing both sides, so "Base" matches "BASE". A null
        /// argument throws.
        /// </summary>
        public bool HasMyMapsMapSource(string mapsource)
        {
            bool bReturn = false;
            foreach (string sMapSource in this._myMapsMapSources)
            {
                if (sMapSource.ToLower() == mapsource.ToLower())
                {
                    bReturn = true;
                    break;
                }
            }
            return bReturn;
        }
        public List<string> MyHouseMapSources
        {
            get { return this._myHouseMapSources; }
            set { this._myHouseMapSources = value; }
        }
        public bool HasMyHouseMapSource(string mapsource)
        {
            bool bReturn = false;
            foreach (string sMapSource in this._myHouseMapSources)
            {
                if (sMapSource.ToLower() == mapsource.ToLower())
                {
                    bReturn = true;
                    break;
                }
            }
            return bReturn;
        }
        /// <summary>
        /// The first MyMaps entry, or "" when that list is empty; the MyHouse list is never
        /// consulted.
        /// </summary>
        public string DefaultSource
        {
            get
            {
                if (this._myMapsMapSources.Count > 0)
                {
                    return this._myMapsMapSources[0];
                }
                else
                {
                    return "";
                }
            }
        }
        public bool HasMyMaps
        {
            get
            {
                if (this._myMapsMapSources.Count > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Entries are appended, so calling this twice duplicates them. Any error, such as a
        /// missing name or lang attribute, is logged as fatal and swallowed. Whatever was read
        /// before the error is kept: a missing lang leaves the name set and both lists empty.
        /// </summary>
        public void LoadUp(XmlNode worNodes)
        {
            try
            {
                _name = worNodes.Attributes["name"].InnerText;
                _lang = worNodes.Attributes["lang"].InnerText;

                XmlNodeList myMapsMapSourceNodes = worNodes.SelectNodes("MyMapsMapSources/MapName");
                foreach (XmlNode mapSourceNode in myMapsMapSourceNodes)
                {
                   // Names are trimmed as they are stored; no check for duplicates is made.
                   this._myMapsMapSources.Add(mapSourceNode.InnerText.Trim());
                }

                XmlNodeList myHouseMapSourceNodes = worNodes.SelectNodes("MyHouseMapSources/MapName");
                foreach (XmlNode mapSourceNode in myHouseMapSourceNodes)
                {
                    this._myHouseMapSources.Add(mapSourceNode.InnerText.Trim());
                }
            }
            catch (Exception ex)
            {
                log.Fatal("Error loading the Workspace definitions:", ex);
            }
        }
    }
}
