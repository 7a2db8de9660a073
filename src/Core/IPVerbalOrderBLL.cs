/*
 * Lists the verbal orders recorded in one visit, with the doctor's alias and name and the user who
 * recorded them.
 */
using System;
using System.Data;

namespace Cylaza.Mediware.CAS.Core
{
    public class IPVerbalOrderBLL
    {
        public DataTable GetVerbalOrders(string patientNo, string visitSlNo, string doctorCode, DateTime visitDate, string mode)
        {
            ClassDbFunctions db = new ClassDbFunctions();
            // mode 'ALL' returns every order of the visit whatever the doctor and date. Any other
            // mode applies doCode and visitDate, each skipped when empty or DateTime.MinValue.
            // patientNo is checked in both cases.
            return db.GetDataTable("SELECT V.VOD_DATE, V.VOC_ORDER, D.SAC_ALIAS AS SalutAlias, D.DO_NAME AS DocName, U.US_NAME AS UserName" +
                " FROM IPVERBALORDER V LEFT JOIN DOCTOR D ON D.DO_CODE = V.DO_CODE LEFT JOIN USERPROFILE U ON U.US_CODE = V.US_CODE" +
                " WHERE V.VISIT_SLNO = @slno AND (@ptno = '' OR V.PT_NO = @ptno)" +
                " AND (@mode = 'ALL' OR ((@docode = '' OR V.DO_CODE = @docode) AND (@vdate = '0001-01-01'::timestamp OR V.VOD_DATE::date = @vdate::date)))" +
                " ORDER BY V.VOD_DATE",
                "slno", visitSlNo, "ptno", patientNo, "mode", mode, "docode", doctorCode, "vdate", visitDate);
        }
    }
}
