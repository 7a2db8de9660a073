/*
 * Fetches radiology orders for the graphical radiology view; every filter is optional.
 */
using System;
using System.Data;

namespace Cylaza.Mediware.CAS.Core
{
    public class GraphicalRadiologyBLL
    {
        public DataTable GetSavedData(string ptNo, string visitNo, string doCode, DateTime orderDate)
        {
            ClassDbFunctions db = new ClassDbFunctions();
            // date_trunc drops the time of day from VSD_DATE. PostgreSQL returns unquoted aliases
            // such as Organs in lower case, and DataTable name lookups still find them because
            // they ignore case. With every string empty and DateTime.MinValue, every order is
            // returned.
            return db.GetDataTable("SELECT date_trunc('day', R.VSD_DATE) AS vsd_date, R.CPT_CODE AS cpt_code, R.ORGANS AS Organs, R.PDC_DESC AS pdc_desc," +
                " R.DIRECTION AS Direction, R.TOTALVIEW AS TotalView, R.CLINICALINFO AS ClinicalInfo, R.INSTRUCTIONS AS Instructions, R.PDN_RATE AS PDN_RATE" +
                " FROM RADIOLOGYORDER R WHERE (CAST(@ptno AS text) = '' OR R.PT_NO = @ptno) AND (CAST(@visitno AS text) = '' OR R.VISITNO = @visitno)" +
                " AND (CAST(@docode AS text) = '' OR R.DO_CODE = @docode)" +
                " AND (@orderdate = '0001-01-01'::timestamp OR R.VSD_DATE::date = @orderdate::date) ORDER BY R.VSD_DATE, R.RADIOLOGYORDER_ID",
                "ptno", ptNo, "visitno", visitNo, "docode", doCode, "orderdate", orderDate);
        }
    }
}
