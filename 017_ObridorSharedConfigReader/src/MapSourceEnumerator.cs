using System;
using System.Collections;
using System.Collections.Generic;
using Obridor.Shared.ConfigReader.BaseClasses;

namespace Obridor.Shared.ConfigReader
{
    /// <summary>
    /// As each map source becomes Current, its details are loaded with FetchMapSource, so iterating
    /// may make one web request per item.
    /// </summary>
    public class MapSourceEnumerator : ConfigReaderEnumerator<MapSource>
    {
        public MapSourceEnumerator(IEnumerable<MapSource> items)
            : base(items)
        {
            OnMoveNext += new MoveNextHandler(MapSourceEnumerator_OnMoveNext);
        }

        void MapSourceEnumerator_OnMoveNext(object sender, System.EventArgs e)
        {
            Current.FetchMapSource();
        }
    }
    
}
