namespace Obridor.Workflow.Jobs
{
    /// <summary>
    /// Provides a JobLayer class consisting of a GroupId and LayerId pair
    /// </summary>
    public class JobLayer
    {
        /// <summary>
        /// Constructs a new JobLayer, annotated by the specified grouping and layer identifiers.
        /// </summary>
        /// <param name="groupId">Identificaton of the grouping this layer belongs to, typically corresponds to the source or destination connection name.</param>
        /// <param name="layerId">Identification of the layer being described, typically corresponds to the destination table name.</param>
        public JobLayer(string groupId, string layerId)
        {
            // Both values are stored exactly as given; nothing here checks for null, empty or
            // duplicate identifiers, so two layers with the same pair are still distinct objects.
            GroupId = groupId;
            LayerId = layerId;
        }

        /// <summary>
        /// Returns the group identification assigned to this layer.
        /// </summary>
        public string GroupId { get; private set; }

        /// <summary>
        /// Returns the layer identification assigned to this layer.
        /// </summary>
        public string LayerId { get; private set; }

        /// <summary>
        /// Overridden ToString method to use the layer identification to describe this layer.
        /// </summary>
        /// <returns>Human readable description of the JobLayer object.</returns>
        public override string ToString()
        {
            // Only the layer identification is shown, so two layers from different groups with the
            // same LayerId print identically.
            return LayerId;
        }
    }
}
