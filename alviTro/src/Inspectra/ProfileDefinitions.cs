/*
 * Serializable container for one profile's band, marker, combination and computation definitions
 * plus its speed expression settings; every list starts empty, not null.
 */
using cytaRio.Shared.Properties;
using System;
using System.Collections.Generic;

namespace cytaRio.Shared.Inspectra
{  
    [Serializable()]
    public class ProfileDefinitions
    {
        public bool SpeedUsedInExpression = false;

        /// <summary>
        /// If this is true the speed gets the unit rpm.
        /// Otherwise rev/s.
        /// </summary>
        public bool SpeedExpressionIdIsRPM = false;

        public List<BandDefinition> BandDefinitions = new List<BandDefinition>();

        public List<MarkerDefinition> MarkerDefinitions = new List<MarkerDefinition>();

        public List<CombinationDefinition> CombinationDefinitions = new List<CombinationDefinition>();

        public List<ComputationDefinition> ComputationDefinitions = new List<ComputationDefinition>();

        /// <summary>
        /// Starts as an empty string instead of null.
        /// </summary>
        public string SpeedExpressionId = string.Empty;
    }
}
