/*
 * Sends each view the values of the licenses it asks for, found by position in the parallel
 * licenses and values arrays.
 */
using System.Collections.Generic;

namespace qualelia.Client.View
{
    public static class LicensedOptionsHelper
    {
        public static void SetOptionLicenseValues(int[] licenses, int[] values, List<ILicensedOptionsView> views)
        {
            List<int> allLicenses = new List<int>(licenses);
            foreach (ILicensedOptionsView view in views)
            {
                int[] found = view.GetOptionLicenses();
                int[] toSend = new int[found.Length];
                // Requested licenses that are not listed stay 0. With licenses [5,7], values
                // [10,20] and a request [7,9], the view gets [20,0].
                for (int i = 0; i < found.Length; ++i)
                {
                    int idx = allLicenses.IndexOf(found[i]);
                    if (-1 != idx)
                        toSend[i] = values[idx];
                }
                view.SetOptionLicenseValues(toSend);
            }
        }
    }
}
