/*
 * Stores AdditionalTask entries in the list that CollectionBase keeps, with an indexer that
 * returns null when the index is out of range and a check for whether a name is present.
 */
using System;
using System.Collections;

namespace Obridor.Workflow.Tasks
{
    public class AdditionalTaskCollection : CollectionBase
    {
        public void Add(AdditionalTask adtsk)
        {
            InnerList.Add(adtsk);
        }

        /// <summary>
        /// Tasks Array
        /// </summary>
        public AdditionalTask this[Int32 index]
        {
            get
            {
                AdditionalTask myTask = null;
                // Index -1 or Count gives null, so a three-item list indexed at 3 returns null.
                if ((index > -1) && (index < this.Count))
                {
                    myTask = (AdditionalTask)(this.InnerList[index]);
                }
                return myTask;
            }
        }

        public Boolean CheckExists(String sName)
        {
            Boolean myBool = false;

            foreach (AdditionalTask myentry in this)
            {
                // The name match is exact and case-sensitive, and the loop stops at the first
                // match.
                if (myentry.Name == sName)
                {
                    myBool = true;
                    break;
                }
            }

            return myBool;
        }
    }
}
