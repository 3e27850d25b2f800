/*
 * Builds the line-item array sent when a line is added to or removed from a parent FreshBooks
 * record. The create query keeps the existing non-empty lines and appends the new line built from
 * the parameters. Afterwards it re-reads the lines to find the id the service gave the new one:
 * ids seen before the update are excluded, and if several remain, the line matching most of the
 * new line's fields wins. The delete query drops the line with the requested id and records
 * whether it was found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Devart.Common;
using Newtonsoft.Json.Linq;

namespace Devart.Data.FreshBooks
{
  class FreshBooksCreateLineQuery : FreshBooksDmlLineQueryBase
  {
    /// <summary>
    /// Line ids present before the update. FormatLines fills it and GetCreatedLineId reads it, so
    /// FormatLines must run first on the same instance.
    /// </summary>
    private HashSet<int> storedIds;
    private JObject newLine;

    public FreshBooksCreateLineQuery(FreshBooksMetadataObject mdObject, IFreshBooksService service) : base(mdObject, service)
    {
      storedIds = new HashSet<int>();
    }

    public override T FormatId<T>(IParameters parameters)
    {
      if (idIndex == -1)
        throw new InvalidOperationException("Invalid parameter index for ID column.");
      
      int primaryId = Convert.ToInt32(parameters[idIndex].Value);
      int createdLineId = GetCreatedLineId(parameters);

      string objectId = String.Format("{0}-{1}", primaryId, createdLineId);

      return (T)Convert.ChangeType(objectId, typeof(T));
    }

    protected override JArray FormatLines(JArray sourceLines, IParameters parameters)
    {
      string newLineText = (string)Body.Format(parameters);
      newLine = JObject.Parse(newLineText);

      var result = new JArray();

      // remove empty lines
      foreach (JObject item in sourceLines)
      {
        JObject normalizedLine = NormolizeLineItem(item);

        if (normalizedLine.Count > 0)
        {
          // The JSON integer is read as a long and narrowed to int; the cast throws if lineid is
          // missing or not an integer.
          int id = (int)(long)(JValue)normalizedLine["lineid"];
          storedIds.Add(id);
          result.Add(normalizedLine);
        }
      }

      // The new line goes last, after every kept existing line.
      result.Add(newLine);

      return result;
    }

    //find created id
    private int GetCreatedLineId(IParameters parameters)
    {
      //retrieve to get lines that were added
      var newLines = RetrieveLines(parameters);
      var ambiguousLines = new List<JObject>();

      // remove stored from them
      foreach (JObject item in newLines)
      {
        // Any id not seen before the update is a candidate for the created line.
        int itemWithGeneratedId = (int)(long)(JValue)item["lineid"];

        if (!storedIds.Contains(itemWithGeneratedId))
          ambiguousLines.Add(item);
      }

      if (ambiguousLines.Count > 1)
        return CompareAmbiguousLines(newLine, ambiguousLines);

      // With no unknown lines the result is 0, so the composite id ends in "-0".
      return ambiguousLines.Count == 1 ? (int)(long)(JValue)ambiguousLines[0]["lineid"] : 0;
    }

    //get lines with max identical fields values
    private int CompareAmbiguousLines(JObject newLine, List<JObject> ambiguousLines)
    {
      // Maps each candidate line id to the number of new-line properties whose values deep-equal
      // the candidate's.
      var contains = new Dictionary<int, int>();
      
      foreach (var line in ambiguousLines)
      {
        int curIdLine = 0;
        int createdLineId = (int)(long)(JValue)line["lineid"];

        foreach (var item in newLine)
        {
          JToken curToken = line[item.Key];

          if (curToken != null && JToken.DeepEquals(curToken, item.Value))
              curIdLine++;
        }
        contains.Add(createdLineId, curIdLine);
      }

      // On equal scores the later candidate wins; for example, scores {5:2, 6:2} pick 6. Only
      // called with two or more candidates, so Aggregate never sees an empty set.
      var max = contains.Aggregate((left, right) => left.Value > right.Value ? left : right);

      return max.Key;
    }
  }

  class FreshBooksDeleteLineQuery : FreshBooksDmlLineQueryBase
  {
    public FreshBooksDeleteLineQuery(FreshBooksMetadataObject mdObject, IFreshBooksService service) : base(mdObject, service)
    {
    }

    protected override JArray FormatLines(JArray sourceLines, IParameters parameters)
    {
      int lineId = FormatLineId(parameters);
      var result = new JArray();
      // Assumed missing until a line with the requested id is seen; that line is left out of the
      // result.
      notFound = true;
      // remove empty lines
      foreach (JObject item in sourceLines)
      {
        JToken val = item["lineid"];
        if (lineId == (int)(long)((JValue)val).Value)
         notFound = false;
        else
        {
            // Every other line is normalized, and lines that come back empty are dropped.
            JObject normalizedLine = NormolizeLineItem(item);

          if (normalizedLine.Count > 0)
            result.Add(normalizedLine);
        }
      }

      return result;
    }
  }
}
