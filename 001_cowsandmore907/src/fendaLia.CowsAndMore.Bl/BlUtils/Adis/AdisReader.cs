using System;
using System.Collections.Generic;

namespace fendaLia.CowsAndMore.Bl.BlUtils.Adis
    {
    /// <summary>
    /// Reads ADIS (ISO 11787) text: definition lines ("D") give an entity's items (8-digit item number, 2-digit length,
    /// 1-digit count of decimals), value lines ("V") hold the values at those widths for the entity's last definition.
    /// </summary>
    public class AdisReader
        {
        private const int HeadLength = 8;
        private const int ItemDefinitionLength = 11;

        private readonly Dictionary<string, List<Tuple<string, int, int>>> definitions = new Dictionary<string, List<Tuple<string, int, int>>> ();
        private readonly List<AdisEntity> entities = new List<AdisEntity> ();

        public AdisReader Read (string adisText)
            {
            foreach (string line in (adisText ?? "").Split (new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries))
                {
                if (line.Length < HeadLength)
                    continue;
                string entityNr = line.Substring (2, 6);
                if (line[0] == 'D')
                    {
                    definitions[entityNr] = ReadDefinition (line);
                    }
                else if (line[0] == 'V' && definitions.TryGetValue (entityNr, out var definition))
                    {
                    entities.Add (ReadValues (line, entityNr, definition));
                    }
                }
            return this;
            }

        public List<AdisEntity> GetEntities (string entityNr)
            {
            return entities.FindAll (entity => entity.EntityNr == entityNr);
            }

        private static List<Tuple<string, int, int>> ReadDefinition (string line)
            {
            var items = new List<Tuple<string, int, int>> ();
            for (int idx = HeadLength; idx + ItemDefinitionLength <= line.Length; idx += ItemDefinitionLength)
                {
                items.Add (Tuple.Create (line.Substring (idx, 8),
                                         NumberUtils.GetInt32 (line.Substring (idx + 8, 2)),
                                         NumberUtils.GetInt32 (line[idx + 10])));
                }
            return items;
            }

        private static AdisEntity ReadValues (string line, string entityNr, List<Tuple<string, int, int>> definition)
            {
            AdisEntity entity = entityNr == AdisEntityMilchQplus.Nr ? new AdisEntityMilchQplus () : new AdisEntity (entityNr);
            int idx = HeadLength;
            foreach (var item in definition)
                {
                entity.SetValue (item.Item1, StringUtils.SubString (line, idx, item.Item2), item.Item3);
                idx += item.Item2;
                }
            return entity;
            }
        }
    }
