using log4net;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Obridor.MyAlerts.Studio
{
    // A collection of locations
    public class LocationCollection : System.Collections.CollectionBase
    {

        // log4net logger
        private static readonly ILog logger = LogManager.GetLogger( "Obridor.MyAlerts.Studio" );

        // constructor
        public LocationCollection()
        { }

        // add an object to the collection
        public void Add( LocationDefinition locDef )
        {
            InnerList.Add( locDef );
        }

        // remove an object from the collection
        public void Delete( LocationDefinition locDef )
        {

            foreach ( LocationDefinition LD in InnerList )
            {
                // This matches by reference, so only this exact object is removed, only its first
                // entry if added twice, and nothing happens if absent.
                if( LD == locDef )
                {
                    // Returning straight after Remove is what keeps this loop valid, since
                    // carrying on over a list just changed would throw.
                    InnerList.Remove( LD );
                    return;
                }
            }
        }
    }
}
