/*
 * Defines the enums that classify studio tree nodes and pick their images, and StudioTreeNode, a
 * plain record holding one node's type, image, tag, source id and dirty flag.
 */
using System;
using System.Drawing;

namespace Obridor.iShareMaps.Studio.Interfaces
{
    /// <summary>
    /// Members get implicit values from 0 in declaration order, so DataShare is 0 and
    /// MapSourceLayer is 12; inserting or reordering members shifts every later value.
    /// </summary>
    public enum StudioTreeImageIndex
    {
        DataShare,
        DataShareFields,
        DataShareScheduler,
        DataShareChild,

        MapSource,
        MapSourceMapDetails,
        MapSourceStartUp,
        MapSourceLogFault,
        MapSourceFindAddress,
        MapSourceTakeMeTo,
        MapSourceLayers,
        MapSourceLayerGroup,
        MapSourceLayer
    }

    /// <summary>
    /// Also implicitly numbered from 0, so a new member placed anywhere but the end renumbers all
    /// members after it.
    /// </summary>
    public enum StudioTreeNodeType
    {
        Module,

        MapSource,

        DataShare,
        DataShareFields,
        DataShareScheduler,
        DataShareViewChart,
        DataShareNewsletter,
        DataShareChild,
        DataShareGroup,
        DataShareSearch,
        DataShareTask,

        // Map Source Node Types
        MapSourceBaseMapSources,
        MapSourceMapPortalSources,
        MapSourceMapDetails,
        MapSourceStartUp,
        MapSourceLogFault,
        MapSourceFindAddress,
        MapSourceTakeMeTo,
        MapSourceTakeMeToEntry,
        MapSourceLayers,
        MapSourceLayerGroup,
        MapSourceVirtualLayerGroup,
        MapSourceLayer,
        MapSourceVirtualLayer,
        MapSourceMyHouseSources,
        MapSourceLogFaultSources,
        MapSourceThematicLayer,
        MapSourceOGCLayer,
        BaseMapSourceStartUp,
        BaseMapSource,
        BaseMapSourceDetails,

        WorkflowConnectionParent,
        WorkflowConnection,
        WorkflowTaskParent,
        WorkflowTask,
        WorkflowJobParent,
        WorkflowJob,
        WorkflowScheduler,
        
        MyAlertsUserList,
        MyAlertsUser,
        MyAlertsNewsletters,
        MyAlertsGeneralAlerts,
        MyAlertsLocation,
        MyAlertsEmails,
        MyAlertsEmailDetails,
        MapEditorMapFile,
        MapEditorLayer,
        MapEditorClass,
        MapEditorInvalidMapFile,

        LangInvalidDef,
        LangBaseKeys,
        Lang,
        Roles,
        LayerMetadata,

        MetadataAdmin,

        // Names added for modules whose nodes the enum had no member for
        LanguageDefinition,
        Customer,
        JobEntry
    }

    /// <summary>
    /// Public fields only, no behaviour: a new instance has null references, TypeIndex 0, IsDirty
    /// false and Type equal to Module, the enum's zero value.
    /// </summary>
    public class StudioTreeNode
	{
        public StudioTreeNodeType Type;
        /// <summary>
        /// Kept separately from Type; nothing here keeps the two consistent.
        /// </summary>
        public int TypeIndex;
        public Image TypeImage;
        public object Tag;
        public string SourceId;
        public bool IsDirty;
        public Object MetadataTreeNode;
    }
}
