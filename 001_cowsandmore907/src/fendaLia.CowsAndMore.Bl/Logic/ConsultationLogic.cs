/*
 * Loads and saves a consultation's key/value properties from a JSON file in the consultation's
 * folder under the visit directory. Loading finds the file, reads it into a fresh dictionary,
 * replaces the model's properties, copies a few configured keys onto model fields, and then
 * derives a box-system label into the properties. Saving writes the properties back to the file
 * that loading would pick, so a derived label is persisted on the next save. Both methods log and
 * return false when no file matches or the import or export throws.
 */
using fendaLia.CowsAndMore.Bl.BlUtils;
using fendaLia.CowsAndMore.Bl.Visit;
using fendaLia.CowsAndMore.Context;
using System;
using System.Collections.Generic;
using System.IO;

namespace fendaLia.CowsAndMore.Bl.Logic
{
    public class ConsultationLogic
    {
        // Public:
        #region *** Public ***

        public static readonly string FileNameFullWildcard = "BeratungVoll*.json";

        /// <summary>
        /// This pattern also matches BeratungVoll files, so it serves as a catch-all fallback.
        /// </summary>
        public static readonly string FileNameAllWildcard = "Beratung*.json";


        /// <summary>
        /// Konstruktor
        /// </summary>
        public ConsultationLogic()
        {
        }






        #region *** TryLoadConsultation ***

        /// <summary>
        /// TryLoadConsultation
        /// </summary>
        public bool TryLoadConsultation(Consultation consultationModel)
        {
            string consultationDir  = Path.Combine(BusinessFactory.Factory.GetVisitDir(), consultationModel.ConsultationId);

            string[] files          = new string[]{};

            if(files.Length == 0)
            {
                // Only files[0] is used later, so with several matches the choice depends on the
                // order Directory.GetFiles returns.
                files   = Directory.GetFiles(consultationDir, FileNameFullWildcard);
            }

            if (files.Length == 0)
            {
                files   = Directory.GetFiles(consultationDir, FileNameAllWildcard);
            }

            if(files.Length == 0)
            {
                Logger.WriteError(string.Format("Consultation not found:  Id=>{0}<", consultationModel.ConsultationId));
                return false;
            }


            // Reading into a separate dictionary means a failed read returns before the model's
            // properties are cleared, so the model keeps its old data.
            IDictionary<string, string>     properties      = new Dictionary<string, string>();

            BlUtils.ExportImport.IImport    import          = BusinessFactory.Factory.CreateJsonImport();
            try
            {
                import.Open(files[0]);

                import.Read(properties);
            }
            catch (Exception ex)
            {
                Logger.WriteException(ex);
                return false;
            }
            finally
            {
                import.Close();
            }


            // Clearing first stops keys from an earlier load surviving; the source keys are
            // unique, so Add cannot collide.
            consultationModel.Properties.Clear();
            foreach(KeyValuePair<string, string> prop in properties)
            {
                consultationModel.Properties.Add(prop);
            }

            // These keys come from the app configuration; when a key is absent the matching model
            // field keeps its previous value.
            string idKey    = BusinessFactory.Factory.GetAppConfiguration().ConfigIdKey;
            if(consultationModel.Properties.ContainsKey(idKey))
            {
                consultationModel.ConfigId          = consultationModel.Properties[idKey];
            }
            string farmNameKey = BusinessFactory.Factory.GetAppConfiguration().FarmInfo.FarmNameKey;
            if (consultationModel.Properties.ContainsKey(farmNameKey))
            {
                consultationModel.FarmName      = consultationModel.Properties[farmNameKey];
            }
            string visitShortKey = BusinessFactory.Factory.GetAppConfiguration().FarmInfo.VisitShortKey;
            if (consultationModel.Properties.ContainsKey(visitShortKey))
            {

                consultationModel.VisitShort    = consultationModel.Properties[visitShortKey];
            }


            // Runs after the copy so the label reflects the counts just loaded and is written into
            // the model's own properties.
            CalculateSomeAdditionalProperties(consultationModel.Properties);


            return true;
        }
        #endregion


        #region *** TrySaveConsultation ***

        /// <summary>
        /// TrySaveConsultation
        /// </summary>
        public bool TrySaveConsultation(Consultation consultationModel)
        {
            string consultationDir  = Path.Combine(BusinessFactory.Factory.GetVisitDir(), consultationModel.ConsultationId);

            string[] files          = new string[]{};

            if(files.Length == 0)
            {
                // Saving never creates a file: it overwrites the existing match and fails when the
                // folder holds none.
                files   = Directory.GetFiles(consultationDir, FileNameFullWildcard);
            }

            if (files.Length == 0)
            {
                files   = Directory.GetFiles(consultationDir, FileNameAllWildcard);
            }

            if(files.Length == 0)
            {
                Logger.WriteError(string.Format("Consultation not found:  Id=>{0}<", consultationModel.ConsultationId));
                return false;
            }


            BlUtils.ExportImport.IExport    export  = BusinessFactory.Factory.CreateJsonExport();
            try
            {
                export.Open(files[0]);

                // Writes the complete property set, including the derived BoxenSystem label.
                export.Write(consultationModel.Properties);

                export.Close();
            }
            catch (Exception ex)
            {
                Logger.WriteException(ex);
                return false;
            }


            return true;
        }
        #endregion
        #endregion


        #region *** Private ***

        /// <summary>
        /// Classifies the stall by whichever box count is more than twice the sum of the other two;
        /// missing counts read as 0. Example: Hochboxen 10, Tiefboxen 3, hochverlegte 1 gives 10
        /// &gt; 2*4, and since Tiefboxen &gt; 0 the label is "Hochboxenstall (gemischt)". Hochboxen
        /// 8 and Tiefboxen 4 gives 8 &gt; 8 false, 4 &gt; 16 false and 0 &gt; 24 false, so
        /// "Boxenmischstall"; all zeros also land there.
        /// </summary>
        private static void CalculateSomeAdditionalProperties(IDictionary<string, string> properties)
        {
            int anzahlHochboxen             = PropertyUtils.GetInt32(properties, "Erfassung.HaltungManagement.AnzahlHochboxen", 0);
            int anzahlTiefboxen             = PropertyUtils.GetInt32(properties, "Erfassung.HaltungManagement.AnzahlTiefboxen", 0);
            int anzahlHochverlegteTiefboxen = PropertyUtils.GetInt32(properties, "Erfassung.HaltungManagement.AnzahlHochverlegteTiefboxen", 0);
            bool anzahlHeterogen            = PropertyUtils.GetBoolean(properties, "Erfassung.HaltungManagement.AnzahlHeterogen", false);
            string label;
            if (anzahlHochboxen > 2 * (anzahlTiefboxen + anzahlHochverlegteTiefboxen))
            {
                if(anzahlTiefboxen <= 0 && anzahlHochverlegteTiefboxen <= 0)
                {
                    label   = "Hochboxenstall (rein)";
                }
                else
                {
                    label   = "Hochboxenstall (gemischt)";
                }
                // The heterogen flag overrides both the rein and the gemischt result within the
                // chosen branch.
                if(anzahlHeterogen)
                {
                    label   = "Hochboxenstall (heterogen)";
                }

            }
            else if (anzahlTiefboxen > 2 * (anzahlHochboxen + anzahlHochverlegteTiefboxen))
            {
                if(anzahlHochboxen <= 0 && anzahlHochverlegteTiefboxen <= 0)
                {
                    label   = "Tiefboxenstall (rein)";
                }
                else
                {
                    label   = "Tiefboxenstall (gemischt)";
                }
                if(anzahlHeterogen)
                {
                    label   = "Tiefboxenstall (heterogen)";
                }
            }
            else if (anzahlHochverlegteTiefboxen > 2 * (anzahlHochboxen + anzahlTiefboxen))
            {
                if(anzahlHochboxen <= 0 && anzahlTiefboxen <= 0)
                {
                    label   = "hvTiefboxenstall (rein)";
                }
                else
                {
                    label   = "hvTiefboxenstall (gemischt)";
                }
                if(anzahlHeterogen)
                {
                    label   = "hvTiefboxenstall (heterogen)";
                }
            }
            else
            {
                label   = "Boxenmischstall";
            }

            // Stored under the BoxenSystem key, replacing any earlier value.
            PropertyUtils.Set(properties, "Erfassung.HaltungManagement.BoxenSystem", label);
        }
        #endregion
    }
}
