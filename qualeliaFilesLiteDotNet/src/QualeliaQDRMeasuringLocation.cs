/*
 * Groups module readers under one measuring location with an id and name. Modules are added
 * through AddModule into a sorted dictionary. Callers see that dictionary only through a read-only
 * wrapper.
 */
using std;
using System;
using System.Collections.Generic;

namespace qualelia.qualeliaFilesLiteDotNet
{
  public class QualeliaQDRMeasuringLocation
  {
    private QualeliaFileReader file;
    private string name;
    private int id;
    private IDictionary<int, QualeliaModuleReader> roModules;
    private SortedDictionary<int, QualeliaModuleReader> modules;

    public int Id => this.id;

    public string Name => this.name;

          /// <summary>
          /// Fixed icon index, the same for every location.
          /// </summary>
          public int IconIndex => 265;

          public IDictionary<int, QualeliaModuleReader> Modules => this.roModules;

          internal QualeliaQDRMeasuringLocation(QualeliaFileReader fileReader, int id, string name)
    {
      this.file = fileReader;
      this.id = id;
      this.name = name;
      // Sorted, so Modules lists entries in ascending module number. roModules wraps this same
      // dictionary, so later AddModule calls show through it.
      SortedDictionary<int, QualeliaModuleReader> dictionary = new SortedDictionary<int, QualeliaModuleReader>();
      this.modules = dictionary;
      this.roModules = new ReadOnlyDictionary<int, QualeliaModuleReader>(dictionary);
    }

    internal void AddModule(int modNr, QualeliaModuleReader mod)
    {
      // SortedDictionary.Add throws ArgumentException if this module number was already added.
      this.modules.Add(modNr, mod);
      GC.KeepAlive(this);
    }
  }
}
