/*
 * Fetches milk-quality records for a farm and stall from a CowConnect endpoint as ADIS text and
 * writes per-code figures into the consultation. Connection data comes from the consultation's own
 * entries. A non-empty response is saved to a timestamped log file; an empty one is replaced by a
 * response file from Resources. The parsed entities are sorted by check date, and for each check
 * code the earliest entity fills a count, total and value entry. The AE code is required: without
 * it the method reports an error message and returns false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

using fendaLia.CowsAndMore.Bl.BlUtils;
using fendaLia.CowsAndMore.Bl.BlUtils.Adis;
using fendaLia.CowsAndMore.Bl.Visit;
using fendaLia.CowsAndMore.Context;

namespace fendaLia.CowsAndMore.Bl.Logic
{
    public class CowConnectLogic
    {
        public CowConnectLogic()
        {
        }

        public bool LoadCowConnect(Consultation consultationModel, out string errorMessage)
        {
            errorMessage = "";

            string cowConnectUrl = consultationModel["CowConnect.LkvUrl"];
            string lkvBetriebNr = consultationModel["CowConnect.LkvBetriebNr"];
            string lkvStallNr = consultationModel["CowConnect.LkvStallNr"];

            // The query carries only the farm and stall numbers; the URL is used just for the
            // post.
            string query = AdisQuery.CreateMilchQplusQuery(lkvBetriebNr, lkvStallNr);

            // Query Cow Connect:
            Logger.WriteProperty("CowConnect-Request", null);
            Logger.WriteSubProperty("URL", cowConnectUrl);
            Logger.WriteSubProperty("Betrieb", lkvBetriebNr);
            Logger.WriteSubProperty("Stall", lkvStallNr);

            WebUtilsSettings webSettings = new WebUtilsSettings
            {
                WebProxy = null,
                WebHeaders = new System.Net.WebHeaderCollection
                {
                    { "Accept", "text/plain" },
                    { "ContentType", "text/plain" },
                    { "PIE-SERVERVERBOSE", "true" },
                    { "PIE-ERRORHANDLING", "ADIS" },
                    { "PIE-PROJECT", "COWCONNECT" },
                }
            };
            webSettings.SetAuthorization(AppSettings.CowConnectUser, AppSettings.CowConnectPassword);

            // statusCode is only logged; success is judged solely by whether the body is blank.
            string cowConnectResponse = WebUtils.ReadStringPost(query, cowConnectUrl, out int statusCode, null, 1000, webSettings);

            // Fake Cow Connect:
            Logger.WriteProperty("CowConnect-Response", null);
            Logger.WriteSubProperty("Status", statusCode);
            Logger.WriteSubProperty("Content", cowConnectResponse?.Length);
            if (!string.IsNullOrWhiteSpace(cowConnectResponse))
            {
                // The name has one-second resolution, so two responses in the same second write to
                // the same file, and the relative path resolves against the current working
                // directory.
                File.WriteAllText(string.Format("logs/CowConnect-Response-{0}.ads", DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss")), cowConnectResponse, Encoding.UTF8);

            }
            if (string.IsNullOrWhiteSpace(cowConnectResponse))
            {
                cowConnectResponse = File.ReadAllText("Resources/CowsAndMore.CowConnect-Response.ads");
            }

            // Prepare for Visit:
            AdisReader reader = new AdisReader();
            // Keeps only entities with the MilchQplus record number and casts them to that type.
            List<AdisEntityMilchQplus> milchQplusList = reader
                .Read(cowConnectResponse)
                .GetEntities(AdisEntityMilchQplus.Nr)
                .ConvertAll(x => x as AdisEntityMilchQplus);
            // Ascending date order makes List.Find in SetConsultationModelEntries return the
            // earliest-dated entity of each code.
            milchQplusList.Sort((x, y) => x.CheckDate.CompareTo(y.CheckDate));

            Logger.WriteProperty("CowConnect-Reader", null);
            Logger.WriteSubProperty("milchQPlus Entities", milchQplusList.Count);

            // AE is the only mandatory code; when it is missing its entries are already set to
            // defaults and the remaining codes are not written.
            AdisEntityMilchQplus milchQplus_AE = SetConsultationModelEntries(consultationModel, "CowConnect.MilchQPlus.AE", milchQplusList, AdisEntityMilchQplus.Code.AE);
            if (milchQplus_AE == null)
            {
                errorMessage = "Keine Daten für 'eutergesunde Tiere' vorhanden. Bitte kontrollieren Sie ihre Daten.";
                return false;
            }
            // The check day and population total are taken from the AE entity only.
            consultationModel["CowConnect.MilchQPlus.Prueftag"] = milchQplus_AE.CheckDate.ToString("yyyy-MM-dd");
            consultationModel["CowConnect.MilchQPlus.Grundgesamtheit"] = milchQplus_AE.CheckTotal.ToString("#0");
            // These codes are optional; a missing one just gets zero defaults, and the return
            // value is ignored.
            SetConsultationModelEntries(consultationModel, "CowConnect.MilchQPlus.AC", milchQplusList, AdisEntityMilchQplus.Code.AC);
            SetConsultationModelEntries(consultationModel, "CowConnect.MilchQPlus.NL", milchQplusList, AdisEntityMilchQplus.Code.NL);
            SetConsultationModelEntries(consultationModel, "CowConnect.MilchQPlus.NTJ", milchQplusList, AdisEntityMilchQplus.Code.NTJ);
            SetConsultationModelEntries(consultationModel, "CowConnect.MilchQPlus.NTM", milchQplusList, AdisEntityMilchQplus.Code.NTM);
            SetConsultationModelEntries(consultationModel, "CowConnect.MilchQPlus.HTJ", milchQplusList, AdisEntityMilchQplus.Code.HTJ);
            SetConsultationModelEntries(consultationModel, "CowConnect.MilchQPlus.HTM", milchQplusList, AdisEntityMilchQplus.Code.HTM);
            SetConsultationModelEntries(consultationModel, "CowConnect.MilchQPlus.EMJ", milchQplusList, AdisEntityMilchQplus.Code.EMJ);
            SetConsultationModelEntries(consultationModel, "CowConnect.MilchQPlus.EMM", milchQplusList, AdisEntityMilchQplus.Code.EMM);

            return true;
        }

        /// <summary>
        /// Writes three entries under entryBaseName: .C from CheckCount, .N from CheckTotal and .P
        /// from CheckValue, each with the "#0" format, so a count of 0 prints as "0". Returns the
        /// entity found, or null when the code is absent.
        /// </summary>
        private static AdisEntityMilchQplus SetConsultationModelEntries(Consultation consultationModel, string entryBaseName, List<AdisEntityMilchQplus> milchQplusList, AdisEntityMilchQplus.Code code)
        {
            AdisEntityMilchQplus adisEntity = milchQplusList.Find(x => x.CheckCode == code);

            if (adisEntity == null)
            {
                // Absent codes get "0" counts and "-" for .P, so every expected key exists after
                // the call.
                consultationModel[entryBaseName + ".C"] = "0";
                consultationModel[entryBaseName + ".N"] = "0";
                consultationModel[entryBaseName + ".P"] = "-";
                return null;
            }
            consultationModel[entryBaseName + ".C"] = adisEntity.CheckCount.ToString("#0");
            consultationModel[entryBaseName + ".N"] = adisEntity.CheckTotal.ToString("#0");
            consultationModel[entryBaseName + ".P"] = adisEntity.CheckValue.ToString("#0");
            return adisEntity;
        }
    }
}
