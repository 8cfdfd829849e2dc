/*
 * Keeps a persistent mapping between Google and Outlook event IDs, together with each side's
 * last-modified time as of the last sync, in a DataSet stored as SyncData.xml in the current
 * working directory. The constructor builds the table schema and then loads the file if it exists;
 * Add records new pairs and Save writes the whole set back. Synchronize walks every stored pair,
 * spreads deletions and edits between the two calendars, and asks the user through a dialog owned
 * by the given form when both sides changed. It also takes each handled pair out of both
 * calendars' working lists.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Collections;

namespace SyncCalendar
{
    public class SyncData
    {
        /// <summary>
        /// Holds the single table Google_Outlook, which Synchronize and Add look up by name.
        /// </summary>
        private DataSet ds;
        private Form form;

        public SyncData(Form form) {
            ds = new DataSet("SyncCalendar");
            this.form = form;
            DataTable dataTable = new DataTable("Google_Outlook");

            DataColumn googleIDColumn = new DataColumn("GoogleID", typeof(System.String));
            googleIDColumn.ReadOnly = true;
            // Unique makes a second row with the same Google ID, or the same Outlook ID below,
            // throw, so each event belongs to at most one pair.
            googleIDColumn.Unique = true;
            
            DataColumn googleLastModColumn = new DataColumn("GoogleLastModTime", typeof(System.DateTime));
            
            DataColumn outlookIDColumn = new DataColumn("OutlookID", typeof(System.String));
            outlookIDColumn.ReadOnly = true;
            outlookIDColumn.Unique = true;
            
            DataColumn outlookLastModColumn = new DataColumn("OutlookLastModTime", typeof(System.DateTime));

            dataTable.Columns.Add(googleIDColumn);
            dataTable.Columns.Add(googleLastModColumn);
            dataTable.Columns.Add(outlookIDColumn);
            dataTable.Columns.Add(outlookLastModColumn);

            ds.Tables.Add(dataTable);

            // The table is defined before reading so that the loaded rows go into these typed
            // columns under their constraints.
            if (System.IO.File.Exists("SyncData.xml")) {
                // XML einlesen
                ds.ReadXml("SyncData.xml");
            }
        }
        
        // XML speichern
        public void Save() {
            ds.WriteXml("SyncData.xml");
        }

        public void Synchronize(GoogleCalendar gCal, OutlookCalendar oCal) {
            // Rows to drop are collected and removed after the loop, because removing rows from
            // the collection being enumerated would throw.
            ArrayList deleteRowList = new ArrayList();
            foreach (DataRow row in ds.Tables["Google_Outlook"].Rows)
            {
                String gID = (String)row["GoogleID"];
                String oID = (String)row["OutlookID"];
                // A null result means the event is not in that calendar's working list, whether it
                // was deleted or already taken out.
                CalendarItem gItem = gCal.getCalendarItem(gID);

                CalendarItem oItem = oCal.getCalendarItem(oID);

                // When only one side is missing, the other side's event is deleted too, so a
                // deletion on either calendar spreads to the other; the row is dropped in every
                // missing case.
                if (gItem == null && oItem == null)
                    deleteRowList.Add(row);
                else
                    if (gItem == null)
                    {
                        oCal.Delete(oID);
                        deleteRowList.Add(row);
                    }
                    else
                        if (oItem == null)
                        {
                            gCal.Delete(gID);
                            deleteRowList.Add(row);
                        }
                        else
                            if (((DateTime)row["GoogleLastModTime"] < gItem.LastMod) && ((DateTime)row["OutlookLastModTime"] < oItem.LastMod))
                            {
                                String msg = "Both calendars are modified!\n\nChoose \"Yes\" for Google -> Outlook,\n\"No\" for Google <- Outlook\nor \"Cancel\" for non\nchanging.";
                                // Cancel leaves both events and the row untouched, so the same
                                // conflict is asked about again on the next run.
                                DialogResult result = MessageBox.Show(form, msg, "SyncCalendar", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                                if (result == DialogResult.Yes)
                                {
                                    oItem = oCal.Update(oItem, gItem);
                                    row["GoogleLastModTime"] = gItem.LastMod;
                                    // Google's time is its value before the copy and Outlook's is
                                    // taken after the save, so on the next run neither side looks
                                    // newer than the stored times.
                                    row["OutlookLastModTime"] = oItem.LastMod;
                                }
                                else
                                    if (result == DialogResult.No)
                                    {
                                        gItem = gCal.Update(gItem, oItem);
                                        row["GoogleLastModTime"] = gItem.LastMod;
                                        row["OutlookLastModTime"] = oItem.LastMod;
                                    }
                                // Every branch that finds both events takes the pair out of both
                                // working lists, leaving there only events this loop did not
                                // handle.
                                gCal.RemoveFromList(gID);
                                oCal.RemoveFromList(oID);
                            }
                            else
                                if ((DateTime)row["GoogleLastModTime"] < gItem.LastMod)
                                {
                                    oItem = oCal.Update(oItem, gItem);
                                    row["GoogleLastModTime"] = gItem.LastMod;
                                    row["OutlookLastModTime"] = oItem.LastMod;
                                    gCal.RemoveFromList(gID);
                                    oCal.RemoveFromList(oID);
                                }
                                else
                                    if ((DateTime)row["OutlookLastModTime"] < oItem.LastMod)
                                    {
                                        gItem = gCal.Update(gItem, oItem);
                                        row["GoogleLastModTime"] = gItem.LastMod;
                                        row["OutlookLastModTime"] = oItem.LastMod;
                                        gCal.RemoveFromList(gID);
                                        oCal.RemoveFromList(oID);
                                    }
                                    else
                                    {
                                        // Neither side changed since the last sync, so nothing is
                                        // written.
                                        gCal.RemoveFromList(gID);
                                        oCal.RemoveFromList(oID);
                                    }
            }
            foreach (DataRow row in deleteRowList)
                ds.Tables["Google_Outlook"].Rows.Remove(row);
        }

        public void Add(String googleID, DateTime googleLastMod, String outlookID, DateTime outlookLastMod) {
            // Values must follow the column order GoogleID, GoogleLastModTime, OutlookID,
            // OutlookLastModTime; a duplicate ID breaks the Unique constraint and throws. Nothing
            // reaches the file until Save.
            Object[] row = { googleID, googleLastMod, outlookID, outlookLastMod};
            ds.Tables["Google_Outlook"].Rows.Add(row);
        }
    }
}
