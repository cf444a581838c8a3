/*
 * Holds a list of sub-diagnose objects that the constructor fills with the requested number of new
 * default instances, so indexes 0 to count−1 are usable at once.
 */
using System;
using System.Collections.Generic;
using qualelia.Utility;
using System.Linq.Expressions;

namespace cytaRio.Shared.Inspectra
{
    [Serializable]
    public class InspectraDiagnoseObject
    {
        public InspectraDiagnoseObject(int nbSubDiagnoseObjects)
        {
            SubDiagnoseObjects = new List<InspectraSubDiagnoseObject>(nbSubDiagnoseObjects);

            for (int i = 0; i < nbSubDiagnoseObjects; i++)
            {
                SubDiagnoseObjects.Add(new InspectraSubDiagnoseObject());
            }
        }

        public List<InspectraSubDiagnoseObject> SubDiagnoseObjects;
    }
}
