/*
 * Collects packages and creates the list on the first AddPackage call.
 */
using System.Collections.Generic;

public class PackagesResults
{

    /// <summary>
    /// Stays null until AddPackage runs once.
    /// </summary>
    public IList<PackageResult> Packages;

    public PackagesResults()
    {
    }

    public void AddPackage(PackageResult package)
    {
        if (Packages == null)
        {
            Packages = new List<PackageResult>();
        }
        Packages.Add(package);
    }
}
