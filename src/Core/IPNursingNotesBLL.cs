/*
 * Lists the nursing notes of one visit with the writer's name, optionally limited to a single day.
 */
using System;
using System.Data;

namespace Cylaza.Mediware.CAS.Core
{
    public class IPNursingNotesBLL
    {
        public DataTable GetNursingNotes(string visitSlNo, DateTime roundsDate, string unused3)
        {
            ClassDbFunctions db = new ClassDbFunctions();
            // visitSlNo always filters. A roundsDate of DateTime.MinValue returns notes from every
            // day; any other date keeps only notes on that calendar date, in time order.
            return db.GetDataTable("SELECT N.NTD_DATE, N.NURSING_NOTE AS Nursing_Note, N.PLANOF_ACTION AS Planof_Action, U.US_NAME AS UseName" +
                " FROM IPNURSINGNOTES N LEFT JOIN USERPROFILE U ON U.US_CODE = N.US_CODE" +
                " WHERE N.VISIT_SLNO = @slno AND (@rdate = '0001-01-01'::timestamp OR N.NTD_DATE::date = @rdate::date) ORDER BY N.NTD_DATE",
                "slno", visitSlNo, "rdate", roundsDate);
        }
    }
}
