/*
 * Holds the settings of one measuring location: an active flag, id, name, three signal ids (coil
 * id, speed, coil present), a list of archived signals and a flag for how digital signals are
 * written. SaveToXml and LoadFromXml round-trip these values as XML elements. LoadFromXml also
 * accepts an older form where the coil id arrives as a text string; that string is parked in
 * OldCoilIdTechno until ConvertTechnostrings turns it into a SignalId, so the conversion has to
 * run after loading. IsSame compares two locations field by field, and UpdateProcessingStats
 * passes the signals on only while the location is active.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using qualelia.Utility;
using qualelia.IoConfiguration;

namespace qualelia.Server.Archiver
{
    /// <summary>
    ///  HD-Measuring location
    /// </summary>
    [Serializable]
    public class HDMeasuringLocation
    {
      #region class members

      public bool Active;
      public int Id;
      public string Name;
      /// <summary>
      /// Filled only when the loaded XML has a CoilIdTechno element instead of a CoilId element; it
      /// goes back to null once ConvertTechnostrings has run.
      /// </summary>
      public string OldCoilIdTechno; //obsolete
      public SignalId CoilId;
      public SignalId Speed;
      public SignalId CoilPresent;
      public List<ArchiverSignal> Signals;
      /// <summary>
      /// Starts as true in the constructor; on load it is read from XML or, when the element is
      /// missing, worked out from the signals.
      /// </summary>
      public bool WriteDig512SignalsAsBitDecodedValues;

      #endregion

      #region constructor/destructor
      public HDMeasuringLocation()
      {
        Active = true;

        Id = -1;
        Name = "ML";
        OldCoilIdTechno = null;
        CoilId = SignalId.Unassigned;
        Speed = SignalId.Unassigned;
        CoilPresent = SignalId.Unassigned;

        Signals = new List<ArchiverSignal>();

        //new behavior (as device handling digital)
        WriteDig512SignalsAsBitDecodedValues = true;
      }
      #endregion

      #region methodss
      public void SaveToXml(XmlWriter xmlOut)
      {
        XmlHelper.AddElement(xmlOut, "Active", Active);
        XmlHelper.AddElement(xmlOut, "Id", Id);
        XmlHelper.AddElement(xmlOut, "Name", Name);
        // CoilId is passed as a SignalId, while Speed and CoilPresent are written as strings; the
        // loader reads them back in the matching way (LoadElementSignalId for one, SignalId.Parse
        // for the others), so each writer and reader pair must be changed together.
        XmlHelper.AddElement(xmlOut, "CoilId", CoilId);
        XmlHelper.AddElement(xmlOut, "Speed", Speed.ToString());
        XmlHelper.AddElement(xmlOut, "CoilPresent", CoilPresent.ToString());

        XmlHelper.AddElement(xmlOut, "WriteDig512SignalsAsBitDecodedValues", WriteDig512SignalsAsBitDecodedValues);
      
        ArchiverLevelConfiguration.SaveSignalsToXml(xmlOut, Signals);
      }

      public void LoadFromXml(ArchiverConfiguration archConfig, XmlNode levelNode)
      {
        Active = XmlHelper.LoadElementBool(levelNode, "Active", Active);
        Id = XmlHelper.LoadElementInt(levelNode, "Id", Id);
        Name = XmlHelper.LoadElementString(levelNode, "Name", Name);
        // When there is no CoilId element, CoilId keeps its current value (Unassigned on a new
        // object) until ConvertTechnostrings replaces it.
        if (levelNode["CoilId"] != null)
          CoilId = XmlHelper.LoadElementSignalId(levelNode, "CoilId", CoilId);
        else //load from technostring
          OldCoilIdTechno = XmlHelper.LoadElementString(levelNode, "CoilIdTechno", OldCoilIdTechno);
        Speed = SignalId.Parse(XmlHelper.LoadElementString(levelNode, "Speed", Speed.ToString()));
        CoilPresent = SignalId.Parse(XmlHelper.LoadElementString(levelNode, "CoilPresent", CoilPresent.ToString()));

        ArchiverLevelConfiguration.LoadSignalsFromXml(levelNode, Signals, archConfig);

        // Signals are loaded first, so the fallback can scan them: with three signals where the
        // second is a sub-signal, the flag becomes false and the loop stops; an empty list leaves
        // it true.
        if (levelNode["WriteDig512SignalsAsBitDecodedValues"] == null) //do not load -> we decide by which signals are selected 
        {
          WriteDig512SignalsAsBitDecodedValues = true;
          foreach (ArchiverSignal signal in Signals)
          {
            if (signal.SignalId.IsSubSignal)
            {
              WriteDig512SignalsAsBitDecodedValues = false;
              break;
            }
          }
        }
        else
          WriteDig512SignalsAsBitDecodedValues = XmlHelper.LoadElementBool(levelNode, "WriteDig512SignalsAsBitDecodedValues", WriteDig512SignalsAsBitDecodedValues);
      }

      public void ConvertTechnostrings(ConvertTechnostringFunc convert)
      {
        if (OldCoilIdTechno != null)
        {
          // The converter receives a one-element sequence and false, and its first result becomes
          // CoilId; clearing the string afterwards makes a second call do nothing.
          CoilId = convert(OldCoilIdTechno.ToEnumerable(), false)[0];
          OldCoilIdTechno = null;
        }
      }

      /// <summary>
      /// Signals are compared by position, so the same signals in a different order count as
      /// different; ml and every signal Profile are dereferenced and must not be null, and
      /// OldCoilIdTechno is not compared.
      /// </summary>
      public bool IsSame(HDMeasuringLocation ml)
      {
        if (Active != ml.Active) return false;
        if (Id != ml.Id) return false;
        if (Name != ml.Name) return false;
        
        if (CoilId != ml.CoilId) return false;
        if (Speed != ml.Speed) return false;
        if (CoilPresent != ml.CoilPresent) return false;

        if (Signals.Count != ml.Signals.Count) return false;
        for (int i = 0; i < Signals.Count; i++)
        {
          ArchiverSignal sig = Signals[i];
          ArchiverSignal sig2 = ml.Signals[i];
          if (sig.SignalId != sig2.SignalId) return false;
          if (sig.Profile.Name != sig2.Profile.Name) return false;
          if (sig.Profile.Lengthbase != sig2.Profile.Lengthbase) return false;
          if (sig.Profile.LengthFilterMode != sig2.Profile.LengthFilterMode) return false;
        }

        if (this.WriteDig512SignalsAsBitDecodedValues != ml.WriteDig512SignalsAsBitDecodedValues) return false;

        return true;
      }
      public virtual void UpdateProcessingStats(ArchiverProcessingStats stats, CIoConfig ioconfig)
      {
        if (Active)
          stats.UpdateProcessingStats(ioconfig, Signals);
      }
      #endregion
    }
}
