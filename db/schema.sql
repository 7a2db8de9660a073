-- Schema of the treatment-summary page. Tables are named after the column prefixes that the page reads.

CREATE TABLE doctor
(
    do_code varchar(20) PRIMARY KEY,
    do_name varchar(100) NOT NULL DEFAULT '',
    sac_alias varchar(20) NOT NULL DEFAULT 'Dr'
);

CREATE TABLE userprofile
(
    us_code varchar(20) PRIMARY KEY,
    us_name varchar(100) NOT NULL DEFAULT '',
    us_shortname varchar(30) NOT NULL DEFAULT ''
);

CREATE TABLE hospitalsettings
(
    hs_id int PRIMARY KEY DEFAULT 1,
    defaultunitoftemp varchar(1) NOT NULL DEFAULT 'C',
    theatreassessment varchar(1) NOT NULL DEFAULT 'N'
);

CREATE TABLE doctorsettings
(
    do_code varchar(20) PRIMARY KEY,
    enableduplicateprescription boolean NOT NULL DEFAULT false,
    hideprescriptioncolumns boolean NOT NULL DEFAULT false,
    enabletextselection boolean NOT NULL DEFAULT false
);

-- OP consultation: the consultation, its EMR items, diagnoses, vitals, allergies, requests, observation notes and discharge.

CREATE TABLE opconsult
(
    opn_key bigint PRIMARY KEY,
    pt_no varchar(20) NOT NULL,
    do_code varchar(20) NOT NULL,
    visitdate timestamp NOT NULL,
    visitno varchar(20) NOT NULL DEFAULT '',
    complaints text NOT NULL DEFAULT '',
    historyofcomplaints text NOT NULL DEFAULT '',
    generalexam text NOT NULL DEFAULT '',
    localexam text NOT NULL DEFAULT '',
    specialcomments text NOT NULL DEFAULT '',
    hidesplcomment varchar(1) NOT NULL DEFAULT 'N',
    otherdiagnosis text NOT NULL DEFAULT '',
    pastmedicalhistory text NOT NULL DEFAULT '',
    otherprescriptionadvices text NOT NULL DEFAULT '',
    otherallergy text NOT NULL DEFAULT '',
    treatmentsurgeryotherreports text NOT NULL DEFAULT '',
    treatmentsurgeryplan text NOT NULL DEFAULT '',
    treatmentsurgeryprocedure text NOT NULL DEFAULT '',
    treatmentsurgeryobservationnotes text NOT NULL DEFAULT '',
    treatmentsurgeryhandout text NOT NULL DEFAULT '',
    treatmentsurgeryanaesthesianotes text NOT NULL DEFAULT '',
    disposal text NOT NULL DEFAULT '',
    disposaltime timestamp,
    disposalremarks text NOT NULL DEFAULT ''
);

-- compexamtype: 1 complaints, 2 history, 3 past medical, 4 past surgical, 5 review of systems, 6 physical exam,
-- 7 social history, 8 reports and notes, 10 custom; other types are grouped under edc_repkey.
-- periodtype: 1 days, 2 weeks, 3 months, 4 years (0 = none).
CREATE TABLE emritem
(
    emritem_id serial PRIMARY KEY,
    opn_key bigint NOT NULL,
    pt_no varchar(20) NOT NULL,
    compexamtype int NOT NULL,
    description varchar(200) NOT NULL DEFAULT '',
    period int NOT NULL DEFAULT 0,
    periodtype int NOT NULL DEFAULT 0,
    remarks text,
    edc_repkey varchar(100)
);

-- icd_level: 1 principal, 2 secondary; icd_type 1 = provisional.
CREATE TABLE opdiagnosis
(
    opn_key bigint NOT NULL,
    icd_slno int NOT NULL,
    pt_no varchar(20) NOT NULL,
    icd_level int NOT NULL,
    icd_type int,
    icd_code varchar(20) NOT NULL,
    icd_desc varchar(300) NOT NULL DEFAULT '',
    PRIMARY KEY (opn_key, icd_slno)
);

CREATE TABLE vitals
(
    vitals_id serial PRIMARY KEY,
    pt_no varchar(20) NOT NULL,
    visitno varchar(20) NOT NULL DEFAULT '',
    ent_date timestamp NOT NULL,
    temperature numeric NOT NULL DEFAULT 0,
    pulse numeric NOT NULL DEFAULT 0,
    respiration numeric NOT NULL DEFAULT 0,
    sbp numeric NOT NULL DEFAULT 0,
    dbp numeric,
    weight numeric NOT NULL DEFAULT 0,
    height numeric NOT NULL DEFAULT 0,
    bmi numeric NOT NULL DEFAULT 0,
    bsa numeric NOT NULL DEFAULT 0,
    hr numeric NOT NULL DEFAULT 0,
    headc numeric NOT NULL DEFAULT 0,
    birthweight numeric NOT NULL DEFAULT 0,
    waistc numeric NOT NULL DEFAULT 0,
    hipc numeric NOT NULL DEFAULT 0,
    midarmc numeric NOT NULL DEFAULT 0,
    headneckc numeric NOT NULL DEFAULT 0,
    spo2 numeric NOT NULL DEFAULT 0,
    crt numeric NOT NULL DEFAULT 0,
    bglevel numeric NOT NULL DEFAULT 0,
    painscore numeric NOT NULL DEFAULT 0,
    ews numeric NOT NULL DEFAULT 0
);

-- allergykind: D drug, X other (allergytype E/F/P/S/O), N the "no known allergies" marker (otherallergy 'NKA').
CREATE TABLE allergy
(
    allergy_id serial PRIMARY KEY,
    pt_no varchar(20) NOT NULL,
    allergykind varchar(1) NOT NULL,
    genericname varchar(200) NOT NULL DEFAULT '',
    medicineitem varchar(200),
    allergytype varchar(1),
    otherallergy varchar(200) NOT NULL DEFAULT '',
    CHECK (allergykind <> 'X' OR allergytype IS NOT NULL)
);

-- visittypecode: A admission, R reference, C consultation.
CREATE TABLE visitrequest
(
    visitrequest_id serial PRIMARY KEY,
    pt_no varchar(20) NOT NULL,
    do_code varchar(20) NOT NULL,
    ip_no varchar(20) NOT NULL DEFAULT '',
    visittypecode varchar(1) NOT NULL,
    vreqbydate timestamp NOT NULL,
    vreqtodate timestamp,
    doctorto varchar(20),
    mhc_desc varchar(200) NOT NULL DEFAULT '',
    vapprovalreq varchar(1) NOT NULL DEFAULT 'N',
    visitremarks text
);

CREATE TABLE observationnotes
(
    observationnotes_id serial PRIMARY KEY,
    pt_no varchar(20) NOT NULL,
    visitno varchar(20) NOT NULL DEFAULT '',
    do_code varchar(20),
    ond_time timestamp,
    onc_obsernotes text
);

-- odc_distype: R, E, Q, U, D, A, T, H, O (see the page).
CREATE TABLE opdischarge
(
    opdischarge_id serial PRIMARY KEY,
    pt_no varchar(20) NOT NULL,
    visitno varchar(20) NOT NULL DEFAULT '',
    odc_docode varchar(20),
    odc_disdate timestamp,
    odc_distype varchar(1),
    odc_remarks text
);

-- OP orders: investigations, radiology, prescriptions with multi-dosage, ER medications and infusions, dialysis requests.

CREATE TABLE opinvestigation
(
    opinvestigation_id serial PRIMARY KEY,
    opn_key bigint NOT NULL,
    pt_no varchar(20) NOT NULL,
    do_code varchar(20),
    description varchar(300) NOT NULL,
    cpt varchar(20),
    qty int NOT NULL DEFAULT 1,
    remarks text,
    isfuturerequest boolean,
    futuredate timestamp
);

CREATE TABLE radiologyorder
(
    radiologyorder_id serial PRIMARY KEY,
    pt_no varchar(20) NOT NULL,
    visitno varchar(20) NOT NULL DEFAULT '',
    do_code varchar(20),
    vsd_date timestamp NOT NULL,
    cpt_code varchar(20),
    organs varchar(300),
    pdc_desc varchar(300),
    direction varchar(50),
    totalview int,
    clinicalinfo text,
    instructions text,
    pdn_rate numeric(12,2)
);

-- vsnorder is the prescription's line number; approval 1 = approved; needapproval 'Y' = the line goes through approval.
CREATE TABLE opprescription
(
    opn_key bigint NOT NULL,
    vsnorder int NOT NULL,
    itemcode varchar(20),
    externalmedicine varchar(1) NOT NULL DEFAULT 'N',
    externalmedicinecode varchar(20),
    genericname varchar(200) NOT NULL DEFAULT '',
    medicinename varchar(200) NOT NULL DEFAULT '',
    dosage numeric,
    uom varchar(30),
    frequency varchar(50),
    route varchar(50),
    period numeric,
    periodtypedesc varchar(10),
    remarks text,
    discmedicine varchar(1) NOT NULL DEFAULT 'N',
    multiplefreq boolean NOT NULL DEFAULT false,
    needapproval varchar(1) NOT NULL DEFAULT 'N',
    approval int NOT NULL DEFAULT 0,
    PRIMARY KEY (opn_key, vsnorder)
);

-- one row per dose line of a prescription with multiple frequencies; periodtypedesc is Days, Weeks, Months or Hours.
CREATE TABLE opmultidosage
(
    opmultidosage_id serial PRIMARY KEY,
    opn_key bigint NOT NULL,
    vsnorder int NOT NULL,
    itemcode varchar(20),
    extmedcode varchar(20),
    doseslno int NOT NULL DEFAULT 1,
    dose numeric NOT NULL DEFAULT 0,
    frequency varchar(50),
    period numeric,
    periodtypedesc varchar(10),
    instruction text,
    edituser varchar(20),
    edittime timestamp
);

CREATE TABLE ermedication
(
    ermedication_id serial PRIMARY KEY,
    opn_key bigint NOT NULL,
    edittime timestamp,
    fullmedicinename varchar(300),
    dosage varchar(50),
    route varchar(50),
    do_code varchar(20),
    checkedby varchar(20),
    givenby varchar(20),
    giventime timestamp
);

CREATE TABLE erinfusion
(
    erinfusion_id serial PRIMARY KEY,
    opn_key bigint NOT NULL,
    orderdate timestamp,
    fluidname varchar(200),
    inftime varchar(30),
    additives text,
    do_code varchar(20),
    starttime timestamp,
    endtime timestamp,
    givenby varchar(20),
    checkedby varchar(20)
);

CREATE TABLE dialysistype
(
    dtc_code varchar(10) PRIMARY KEY,
    dtc_description varchar(100) NOT NULL DEFAULT ''
);

CREATE TABLE comorbidity
(
    cbc_code varchar(10) PRIMARY KEY,
    cbc_description varchar(100) NOT NULL DEFAULT ''
);

CREATE TABLE patientcomorbidity
(
    pt_no varchar(20) NOT NULL,
    cbc_code varchar(10) NOT NULL,
    PRIMARY KEY (pt_no, cbc_code)
);

-- dtc_code is the dialysis type (dialysistype); dtc_desc the dialyzer type; dvc_patientstatus N normal, A acute, C chronic.
CREATE TABLE dialysisprescription
(
    dialysisprescription_id serial PRIMARY KEY,
    opn_key bigint NOT NULL,
    pt_no varchar(20) NOT NULL,
    dpd_startdate timestamp,
    dfc_desc varchar(100),
    dpn_dryweight numeric,
    dtc_code varchar(10),
    dtc_desc varchar(100),
    dpn_duration numeric,
    prc_heparenmodel varchar(1) NOT NULL DEFAULT 'N',
    acc_desc varchar(100),
    acc_type varchar(100),
    prn_dosage numeric,
    prn_infuicion numeric,
    prn_pumpspeed numeric,
    prn_dialysate numeric,
    dpc_hbv varchar(1) NOT NULL DEFAULT 'N',
    dpd_hbv_date timestamp,
    dpc_hcv varchar(1) NOT NULL DEFAULT 'N',
    dpd_hcv_date timestamp,
    dpc_hiv varchar(1) NOT NULL DEFAULT 'N',
    dpd_hiv_date timestamp,
    dpc_hbsab varchar(1) NOT NULL DEFAULT 'N',
    dpd_hbsab_date timestamp,
    dvc_patientstatus varchar(1),
    prc_remark text
);

-- IP rounds: consultation, diagnosis, rounds notes, surgery requests, medicine requests and their approval.

CREATE TABLE ipconsultation
(
    opn_key bigint PRIMARY KEY,
    ip_no varchar(20) NOT NULL,
    pt_no varchar(20) NOT NULL,
    do_code varchar(20) NOT NULL,
    vsd_date timestamp NOT NULL,
    vsd_slno varchar(20) NOT NULL DEFAULT '',
    ipothrdiagnosis text NOT NULL DEFAULT '',
    ipothradvice text NOT NULL DEFAULT '',
    ipothrinvestigation text NOT NULL DEFAULT ''
);

CREATE TABLE ipdiagnosis
(
    icd_slno bigserial PRIMARY KEY,
    opn_key bigint NOT NULL,
    ip_no varchar(20) NOT NULL,
    pt_no varchar(20) NOT NULL,
    icd_date timestamp NOT NULL DEFAULT now(),
    icd_level smallint NOT NULL,
    icd_type smallint NOT NULL DEFAULT 0,
    icd_code varchar(20) NOT NULL DEFAULT '',
    icd_desc varchar(500) NOT NULL
);

CREATE TABLE iprounds
(
    ird_slno bigserial PRIMARY KEY,
    opn_key bigint,
    ip_no varchar(20) NOT NULL,
    pt_no varchar(20) NOT NULL,
    do_code varchar(20),
    us_code varchar(20),
    ird_roundsdate timestamp,
    irc_notetype varchar(1) NOT NULL,
    irc_remarks text,
    irc_pain varchar(100),
    irc_sleep varchar(100),
    irc_motion varchar(100),
    irc_urine varchar(100),
    irc_drainage varchar(100),
    irn_drainagevol numeric,
    irc_dressing varchar(200),
    irc_diet text,
    irn_painscore numeric NOT NULL DEFAULT 0 CHECK (irn_painscore BETWEEN 0 AND 11),
    irc_nutrition text,
    irc_posted text,
    irc_desired text,
    irc_careplan text
);

CREATE TABLE surgeryrequest
(
    src_reqno bigserial PRIMARY KEY,
    ip_no varchar(20) NOT NULL,
    pt_no varchar(20) NOT NULL,
    do_code varchar(20) NOT NULL,
    src_surgerycode varchar(20) NOT NULL DEFAULT '',
    src_surgeryname varchar(200) NOT NULL,
    src_surgerydate timestamp,
    src_requeststatus varchar(30) NOT NULL DEFAULT '',
    src_assessmentstatus varchar(30) NOT NULL DEFAULT '',
    src_remarks text
);

CREATE TABLE ipmedicinerequest
(
    imc_slno bigserial PRIMARY KEY,
    opn_key bigint NOT NULL,
    do_code varchar(20),
    us_code varchar(20),
    imc_reqdate timestamp NOT NULL DEFAULT now(),
    imc_itemcode varchar(20) NOT NULL,
    imc_medicinename varchar(200) NOT NULL,
    imc_genericname varchar(200) NOT NULL DEFAULT '',
    imc_dosage numeric,
    imc_multiplefreq boolean NOT NULL DEFAULT false,
    imc_frequency varchar(50),
    imc_route varchar(50),
    imc_period numeric,
    imc_periodtype varchar(1),
    imc_remarks text,
    imc_status varchar(1) NOT NULL DEFAULT 'N',
    adv_status smallint NOT NULL
);

CREATE TABLE ipmultidosage
(
    imd_slno bigserial PRIMARY KEY,
    opn_key bigint NOT NULL,
    imc_slno bigint,
    imd_itemcode varchar(20) NOT NULL,
    imd_time time NOT NULL,
    imd_dose numeric NOT NULL DEFAULT 0,
    imd_frequency varchar(50) NOT NULL DEFAULT ''
);

CREATE TABLE ipprescriptionapproval
(
    apr_slno bigserial PRIMARY KEY,
    opn_key bigint NOT NULL,
    do_code varchar(20) NOT NULL,
    edt_date timestamp NOT NULL DEFAULT now(),
    neworedit_item varchar(1) NOT NULL DEFAULT 'P' CHECK (neworedit_item IN ('N', 'E', 'P')),
    approve varchar(1) NOT NULL DEFAULT 'Y',
    apr_itemcode varchar(20) NOT NULL,
    apr_medicinename varchar(200) NOT NULL,
    apr_genericname varchar(200) NOT NULL DEFAULT '',
    apr_dosage numeric,
    apr_frequency varchar(50),
    apr_route varchar(50),
    apr_period numeric,
    apr_remarks text,
    adv_status smallint NOT NULL
);

-- IP rounds: vitals, investigation orders, nurses' notes, verbal orders, special care instructions, dynamic forms.

CREATE TABLE ipvitals
(
    pt_no varchar(20) NOT NULL,
    visit_slno varchar(20) NOT NULL,
    vtd_date timestamp NOT NULL,
    sbp numeric,
    dbp numeric,
    pulse numeric,
    temperature numeric,
    respiration numeric,
    vtn_weight numeric NOT NULL DEFAULT 0,
    vtn_height numeric NOT NULL DEFAULT 0,
    spo2 numeric,
    pco2 numeric,
    cvp numeric,
    etco2 numeric,
    hco3 numeric,
    ph numeric,
    fhs numeric,
    rbs numeric,
    vtn_hc numeric,
    vtn_apgar numeric,
    vtn_abdomgirth numeric,
    bowelwash varchar(1) CHECK (bowelwash IN ('Y', 'N'))
);

CREATE TABLE ipprocedurerequest
(
    pt_no varchar(20) NOT NULL,
    ip_no varchar(20) NOT NULL,
    opn_key bigint NOT NULL,
    do_code varchar(20),
    us_code varchar(20),
    procname varchar(50) NOT NULL DEFAULT '',
    description varchar(500) NOT NULL DEFAULT '',
    remarks varchar(1000),
    procd_priority varchar(1) NOT NULL DEFAULT 'R',
    procd_reqdate timestamp NOT NULL,
    isfuturerequest boolean NOT NULL DEFAULT false,
    procd_futuredate timestamp
);

CREATE TABLE ipnursingnotes
(
    pt_no varchar(20) NOT NULL,
    visit_slno varchar(20) NOT NULL,
    ntd_date timestamp NOT NULL,
    nursing_note text,
    planof_action text,
    us_code varchar(20)
);

CREATE TABLE ipverbalorder
(
    pt_no varchar(20) NOT NULL,
    visit_slno varchar(20) NOT NULL,
    vod_date timestamp NOT NULL,
    voc_order text NOT NULL,
    do_code varchar(20),
    us_code varchar(20)
);

CREATE TABLE ipspecialcare
(
    pt_no varchar(20) NOT NULL,
    ip_no varchar(20) NOT NULL,
    scd_date timestamp NOT NULL,
    scc_instruction text NOT NULL,
    us_code varchar(20)
);

CREATE TABLE emripdynamicpagedata
(
    pt_no varchar(20) NOT NULL,
    ip_no varchar(20) NOT NULL DEFAULT '',
    opn_key bigint,
    do_code varchar(20),
    ho_code varchar(20) NOT NULL DEFAULT '',
    icn_slno bigint,
    edn_type int NOT NULL,
    edc_repkey varchar(200),
    edc_formaction varchar(50) NOT NULL,
    edd_date timestamp NOT NULL,
    edc_label varchar(200) NOT NULL DEFAULT '',
    edc_value text,
    edn_order int NOT NULL DEFAULT 0
);

