-- The company database: one SQLite file per company, made from this script (see README). Every data row carries
-- _idnum; line rows carry _idref, the _idnum of their header, and go with it when it is deleted. Dates are kept as
-- yyyy-mm-dd.

-- Objects (objlib), their key fields (objkey, by table) and one row per field (fldprp) for the field library.
create table objlib (objnam text, tblnam text, hdrnam text, addrq_ text, modrq_ text, delrq_ text, qryrq_ text, menu1_ integer, menu2_ integer, menu3_ integer);
create table objkey (objnam text, fldnam text, fldord integer, usradd integer);
create table fldprp (tblnme text, tbldsc text, fldnum integer, fldnme text, fldtyp text, fldlen integer, flddec integer, relfld text, scnrel integer, fldreq integer, lowval numeric, hghval numeric, usredt integer, xmltag text, canxml text, rptmn1 integer, rptmn2 integer, rptmn3 integer);
-- Company settings a user has set for fields (usrfld), options (msctbl, dbprps) and the rules engine.
create table usrfld (tblnam text, fldnme text, qwkmtc integer, lckedt integer, usrreq integer, fldcse integer, usrprm text);
create table msctbl (dtanme text, dtalin text);
create table dbprps (ctcrec numeric);
create table objrul (cnstid integer, mbtabl text);
create table constr (cnstid integer, cnddsc text, prcond integer, prbool text, dpcond integer, dpbool text);
create table condtn (condid integer, pritbl text, prifld text, priqlf text, logopr text, trgobj text, trgqlf text);
create table venums (enumid integer, evalue text);
-- Users and security: usrlst (groups 1-5; jobsec = Y for job-level security; payadm = Y for payroll administration),
-- grplst (group rights), mnusec and fldsec (groups allowed a menu or field; none listed = open to all), glssec
-- (ledger sources a user may reach), reserv (key values reserved by other users).
create table usrlst (usrnme text, group1 text, group2 text, group3 text, group4 text, group5 text, jobsec text, payadm text);
create table grplst (recnum integer, grpnme text, pmsave text, pmvoid text, chgprd text, prtchk text);
create table mnusec (mnu1 integer, mnu2 integer, mnu3 integer, grpnum integer);
create table fldsec (tblnam text, fldnam text, grpnum integer);
create table glssec (usrnme text, srcnum integer);
create table reserv (rsvkey text, rsvval text);

-- Vendor: actpay with its contact lines vndcnt.
create table actpay (_idnum text unique, recnum numeric, vndnme text, addrs1 text, addrs2 text, ctynme text, state_ text, zipcde text, fedidn text, ownnme text, prt199 numeric, contct text, phnnum text, faxnum text, pagnum text, cllphn text, homphn text, e_mail text, bal199 numeric, ytdact numeric, lstact numeric, utxrte numeric, usrnme text, entdte date);
create table vndcnt (_idnum text, _idref text references actpay (_idnum) on delete cascade, recnum numeric, linnum numeric, cntnme text, phnnum text, e_mail text, linref text);

insert into objlib values ('Vendor', 'actpay', '', 'Y', 'Y', 'Y', 'Y', 2, 1, 0);
insert into objlib values ('VendorContact', 'vndcnt', 'Vendor', 'Y', 'Y', 'Y', 'Y', 2, 1, 0);
insert into objkey values ('actpay', 'recnum', 1, 1);
insert into objkey values ('vndcnt', 'recnum', 1, 0);
insert into objkey values ('vndcnt', 'linnum', 2, 1);
insert into fldprp values
 ('actpay', 'Vendors', 1, 'recnum', 'N', 10, 0, '', 0, 1, 0, 9999999999, 0, 'VendorNumber', 'VendorNumber', 0, 0, 0),
 ('actpay', 'Vendors', 2, 'vndnme', 'C', 50, 0, '', 0, 1, 0, 0, 0, 'Name', 'Name', 0, 0, 0),
 ('actpay', 'Vendors', 3, 'addrs1', 'C', 50, 0, '', 0, 0, 0, 0, 0, 'Address1', 'Address1', 0, 0, 0),
 ('actpay', 'Vendors', 4, 'addrs2', 'C', 50, 0, '', 0, 0, 0, 0, 0, 'Address2', 'Address2', 0, 0, 0),
 ('actpay', 'Vendors', 5, 'ctynme', 'C', 50, 0, '', 0, 0, 0, 0, 0, 'City', 'City', 0, 0, 0),
 ('actpay', 'Vendors', 6, 'state_', 'C', 2, 0, '', 0, 0, 0, 0, 0, 'State', 'Province', 0, 0, 0),
 ('actpay', 'Vendors', 7, 'zipcde', 'C', 10, 0, '', 0, 0, 0, 0, 0, 'ZipCode', 'PostalCode', 0, 0, 0),
 ('actpay', 'Vendors', 8, 'fedidn', 'C', 20, 0, '', 0, 0, 0, 0, 0, 'FederalId', 'BusinessNumber', 0, 0, 0),
 ('actpay', 'Vendors', 9, 'ownnme', 'C', 50, 0, '', 0, 0, 0, 0, 0, 'OwnerName', 'OwnerName', 0, 0, 0),
 ('actpay', 'Vendors', 10, 'prt199', 'N', 1, 0, '', 0, 0, 0, 6, 0, 'Print1099', 'PrintT5018', 0, 0, 0),
 ('actpay', 'Vendors', 11, 'contct', 'C', 50, 0, '', 0, 0, 0, 0, 0, 'Contact', 'Contact', 0, 0, 0),
 ('actpay', 'Vendors', 12, 'phnnum', 'C', 14, 0, '', 0, 0, 0, 0, 0, 'Phone', 'Phone', 0, 0, 0),
 ('actpay', 'Vendors', 13, 'faxnum', 'C', 14, 0, '', 0, 0, 0, 0, 0, 'Fax', 'Fax', 0, 0, 0),
 ('actpay', 'Vendors', 14, 'pagnum', 'C', 14, 0, '', 0, 0, 0, 0, 0, 'Pager', 'Pager', 0, 0, 0),
 ('actpay', 'Vendors', 15, 'cllphn', 'C', 14, 0, '', 0, 0, 0, 0, 0, 'CellPhone', 'CellPhone', 0, 0, 0),
 ('actpay', 'Vendors', 16, 'homphn', 'C', 14, 0, '', 0, 0, 0, 0, 0, 'HomePhone', 'HomePhone', 0, 0, 0),
 ('actpay', 'Vendors', 17, 'e_mail', 'C', 75, 0, '', 0, 0, 0, 0, 0, 'Email', 'Email', 0, 0, 0),
 ('actpay', 'Vendors', 18, 'bal199', 'N', 14, 2, '', 0, 0, -99999999999.99, 99999999999.99, 0, 'Balance1099', 'BalanceT5018', 0, 0, 0),
 ('actpay', 'Vendors', 19, 'ytdact', 'N', 14, 2, '', 0, 0, -99999999999.99, 99999999999.99, 0, 'YearToDateActivity', 'YearToDateActivity', 0, 0, 0),
 ('actpay', 'Vendors', 20, 'lstact', 'N', 14, 2, '', 0, 0, -99999999999.99, 99999999999.99, 0, 'LastYearActivity', 'LastYearActivity', 0, 0, 0),
 ('actpay', 'Vendors', 21, 'utxrte', 'N', 7, 4, '', 0, 0, 0, 99.9999, 0, 'UseTaxRate', 'UseTaxRate', 0, 0, 0),
 ('actpay', 'Vendors', 22, 'usrnme', 'C', 50, 0, '', 0, 0, 0, 0, 1, 'EnteredBy', 'EnteredBy', 0, 0, 0),
 ('actpay', 'Vendors', 23, 'entdte', 'D', 10, 0, '', 0, 0, 0, 0, 1, 'EnteredDate', 'EnteredDate', 0, 0, 0),
 ('vndcnt', 'Vendor Contacts', 1, 'recnum', 'N', 10, 0, 'actpay.recnum', 0, 0, 0, 9999999999, 0, 'VendorNumber', 'VendorNumber', 0, 0, 0),
 ('vndcnt', 'Vendor Contacts', 2, 'linnum', 'N', 5, 0, '', 0, 0, 0, 99999, 0, 'LineNumber', 'LineNumber', 0, 0, 0),
 ('vndcnt', 'Vendor Contacts', 3, 'cntnme', 'C', 50, 0, '', 0, 0, 0, 0, 0, 'ContactName', 'ContactName', 0, 0, 0),
 ('vndcnt', 'Vendor Contacts', 4, 'phnnum', 'C', 14, 0, '', 0, 0, 0, 0, 0, 'Phone', 'Phone', 0, 0, 0),
 ('vndcnt', 'Vendor Contacts', 5, 'e_mail', 'C', 75, 0, '', 0, 0, 0, 0, 0, 'Email', 'Email', 0, 0, 0),
 ('vndcnt', 'Vendor Contacts', 6, 'linref', 'C', 36, 0, '', 0, 0, 0, 0, 1, 'LineReference', 'LineReference', 0, 0, 0);

-- Master records
-- Client: reccln with its contact lines clncnt, service locations srvloc and equipment srveqp at a location. The
-- contact fields of reccln itself are kept only so that a request still naming them can be answered.
create table reccln (_idnum text unique, recnum numeric, clnnme text, shtnme text, addrs1 text, addrs2 text, ctynme text, state_ text, zipcde text, dscrte numeric, inactv text, contct text, cntds1 text, phnnum text, phnext text, faxnum text, cllphn text, pagnum text, e_mail text, contc2 text, cntds2 text, phn002 text, phext2 text, fax002 text, cell02 text, pagr02 text, email2 text, contc3 text, cntds3 text, phn003 text, phext3 text, fax003 text, cell03 text, pagr03 text, email3 text);
create table clncnt (_idnum text, _idref text references reccln (_idnum) on delete cascade, recnum numeric, linnum numeric, cntnme text, phnnum text, e_mail text, linref text);
create table srvloc (_idnum text, _idref text references reccln (_idnum) on delete cascade, recnum numeric, locnum numeric, locnme text, addrs1 text, ctynme text);
create table srveqp (_idnum text, _idref text references reccln (_idnum) on delete cascade, recnum numeric, eqpnum numeric, eqpnme text, locnum numeric);
-- ClientArea: srvgeo, the areas clients are grouped in on the dispatch board.
create table srvgeo (_idnum text unique, recnum numeric, geonme text, geoclr text);
-- Vendor remit-to address lines (payments read the first), and vendor types.
create table vndrmt (_idnum text, _idref text references actpay (_idnum) on delete cascade, recnum numeric, linnum numeric, rmtnme text, rmtad1 text, rmtad2 text, rmtcty text, rmtste text, rmtzip text);
alter table actpay add column vndtyp numeric;
create table vndtyp (_idnum text unique, recnum numeric, typnme text);
-- Employee: employ with its payroll calculation lines empqtd; payroll calculations payded and pay types paytyp.
create table employ (_idnum text unique, recnum numeric, lstnme text, fstnme text, midini text, fullst text, fulfst text, admacs text, w4_1_c numeric, w4_2_c text, w4_3__ numeric, w4_4_a numeric, w4_4_b numeric, w4_4_c numeric, w4_dte date, w4_exm numeric);
create table empqtd (_idnum text, _idref text references employ (_idnum) on delete cascade, recnum numeric, clcnum numeric, active text);
create table payded (_idnum text unique, recnum numeric, clcnme text, taxtyp numeric);
create table paytyp (_idnum text unique, recnum numeric, typnme text, systyp numeric, lgract numeric, subact numeric);
-- Job: actrec with its phases jobphs, bid items biditm and contact lines jobcnt; job statuses jobsts (sysjob is the
-- system status a status stands for).
create table actrec (_idnum text unique, recnum numeric, jobnme text, shtnme text, clnnum numeric, status numeric, lgract numeric, taxdst numeric, retain numeric, contct text, phnnum text, faxnum text, usrlst text);
create table jobphs (_idnum text, _idref text references actrec (_idnum) on delete cascade, recnum numeric, phsnum numeric, phsnme text);
create table biditm (_idnum text, _idref text references actrec (_idnum) on delete cascade, recnum numeric, itmnum numeric, dscrpt text);
create table jobcnt (_idnum text, _idref text references actrec (_idnum) on delete cascade, recnum numeric, linnum numeric, cntnme text, phnnum text, linref text);
create table jobsts (_idnum text unique, recnum numeric, stsnme text, sysjob numeric);
-- Lookups: ledger accounts lgract (lckedt = 1 locks one) and subaccounts lgrsub, cost codes and types, tax entities
-- and districts (sumrte = the sum of the entities' rates), equipment. lgrset holds the ledger setup and lgrded the
-- posting accounts it names by number (dednum 1-25).
create table lgract (_idnum text unique, recnum numeric, lngnme text, acttyp numeric, subact numeric, inactv text, lckedt numeric);
create table lgrsub (_idnum text unique, ctract numeric, recnum numeric, subnme text);
create table lgrset (ar_hld numeric, fscyrd text, cmpper numeric, vfyprd numeric, avghrl numeric, requtx numeric);
create table lgrded (dednum integer, lgract numeric);
create table cstcde (_idnum text unique, recnum numeric, cdenme text, untdsc text);
create table csttyp (_idnum text unique, recnum numeric, typnme text);
create table taxent (_idnum text unique, recnum numeric, entnme text, taxrt1 numeric, limit1 numeric, lmtyp1 numeric);
create table taxdst (_idnum text unique, recnum numeric, dstnme text, entty1 numeric, entty2 numeric, entty3 numeric, entty4 numeric, entty5 numeric, sumrte numeric);
create table eqpmnt (_idnum text unique, recnum numeric, eqpnme text, unttyp text, jobnum numeric, phsnum numeric);

insert into objlib values
 ('Client', 'reccln', '', 'Y', 'Y', 'Y', 'Y', 3, 1, 0),
 ('ClientContact', 'clncnt', 'Client', 'Y', 'Y', 'Y', 'Y', 3, 1, 0),
 ('ClientLocation', 'srvloc', 'Client', 'Y', 'Y', 'Y', 'Y', 3, 1, 0),
 ('ClientEquipment', 'srveqp', 'Client', 'Y', 'Y', 'Y', 'Y', 3, 1, 0),
 ('ClientArea', 'srvgeo', '', 'Y', 'Y', 'Y', 'Y', 3, 2, 0),
 ('VendorRemitTo', 'vndrmt', 'Vendor', 'Y', 'Y', 'Y', 'Y', 2, 1, 0),
 ('VendorType', 'vndtyp', '', 'Y', 'Y', 'Y', 'Y', 2, 2, 0),
 ('Employee', 'employ', '', 'Y', 'Y', 'Y', 'Y', 5, 1, 0),
 ('EmployeeCalculation', 'empqtd', 'Employee', 'Y', 'Y', 'Y', 'Y', 5, 1, 0),
 ('PayrollCalculation', 'payded', '', 'Y', 'Y', 'Y', 'Y', 5, 2, 0),
 ('PayType', 'paytyp', '', 'Y', 'Y', 'Y', 'Y', 5, 3, 0),
 ('Job', 'actrec', '', 'Y', 'Y', 'Y', 'Y', 6, 1, 0),
 ('JobPhase', 'jobphs', 'Job', 'Y', 'Y', 'Y', 'Y', 6, 1, 0),
 ('JobBidItem', 'biditm', 'Job', 'Y', 'Y', 'Y', 'Y', 6, 1, 0),
 ('JobContact', 'jobcnt', 'Job', 'Y', 'Y', 'Y', 'Y', 6, 1, 0),
 ('JobStatus', 'jobsts', '', 'Y', 'Y', 'Y', 'Y', 6, 2, 0),
 ('LedgerAccount', 'lgract', '', 'Y', 'Y', 'Y', 'Y', 1, 1, 0),
 ('LedgerSubaccount', 'lgrsub', '', 'Y', 'Y', 'Y', 'Y', 1, 2, 0),
 ('CostCode', 'cstcde', '', 'Y', 'Y', 'Y', 'Y', 6, 3, 0),
 ('CostType', 'csttyp', '', 'Y', 'Y', 'Y', 'Y', 6, 4, 0),
 ('TaxEntity', 'taxent', '', 'Y', 'Y', 'Y', 'Y', 1, 3, 0),
 ('TaxDistrict', 'taxdst', '', 'Y', 'Y', 'Y', 'Y', 1, 4, 0),
 ('Equipment', 'eqpmnt', '', 'Y', 'Y', 'Y', 'Y', 8, 1, 0);
insert into objkey values
 ('reccln', 'recnum', 1, 1), ('clncnt', 'recnum', 1, 0), ('clncnt', 'linnum', 2, 1), ('srvloc', 'recnum', 1, 0), ('srvloc', 'locnum', 2, 0),
 ('srveqp', 'recnum', 1, 0), ('srveqp', 'eqpnum', 2, 0), ('srvgeo', 'recnum', 1, 1), ('vndrmt', 'recnum', 1, 0), ('vndrmt', 'linnum', 2, 1), ('vndtyp', 'recnum', 1, 1),
 ('employ', 'recnum', 1, 1), ('empqtd', 'recnum', 1, 0), ('empqtd', 'clcnum', 2, 0), ('payded', 'recnum', 1, 1), ('paytyp', 'recnum', 1, 1),
 ('actrec', 'recnum', 1, 1), ('jobphs', 'recnum', 1, 0), ('jobphs', 'phsnum', 2, 0), ('biditm', 'recnum', 1, 0), ('biditm', 'itmnum', 2, 0),
 ('jobcnt', 'recnum', 1, 0), ('jobcnt', 'linnum', 2, 1), ('jobsts', 'recnum', 1, 1), ('lgract', 'recnum', 1, 1), ('lgrsub', 'ctract', 1, 0),
 ('lgrsub', 'recnum', 2, 0), ('cstcde', 'recnum', 1, 1), ('csttyp', 'recnum', 1, 1), ('taxent', 'recnum', 1, 1), ('taxdst', 'recnum', 1, 1),
 ('eqpmnt', 'recnum', 1, 1);
insert into fldprp values
 ('actpay', 'Vendors', 24, 'vndtyp', 'N', 4, 0, 'vndtyp.recnum', 0, 0, 0, 9999, 0, 'VendorType', 'VendorType', 0, 0, 0),
 ('reccln', 'Clients', 1, 'recnum', 'N', 10, 0, '', 0, 1, 0, 9999999999, 0, 'ClientNumber', 'ClientNumber', 0, 0, 0),
 ('reccln', 'Clients', 2, 'clnnme', 'C', 50, 0, '', 0, 1, 0, 0, 0, 'Name', 'Name', 0, 0, 0),
 ('reccln', 'Clients', 3, 'shtnme', 'C', 15, 0, '', 0, 0, 0, 0, 0, 'ShortName', 'ShortName', 0, 0, 0),
 ('reccln', 'Clients', 4, 'addrs1', 'C', 50, 0, '', 0, 0, 0, 0, 0, 'Address1', 'Address1', 0, 0, 0),
 ('reccln', 'Clients', 5, 'addrs2', 'C', 50, 0, '', 0, 0, 0, 0, 0, 'Address2', 'Address2', 0, 0, 0),
 ('reccln', 'Clients', 6, 'ctynme', 'C', 50, 0, '', 0, 0, 0, 0, 0, 'City', 'City', 0, 0, 0),
 ('reccln', 'Clients', 7, 'state_', 'C', 2, 0, '', 0, 0, 0, 0, 0, 'State', 'Province', 0, 0, 0),
 ('reccln', 'Clients', 8, 'zipcde', 'C', 10, 0, '', 0, 0, 0, 0, 0, 'ZipCode', 'PostalCode', 0, 0, 0),
 ('reccln', 'Clients', 9, 'dscrte', 'N', 6, 2, '', 0, 0, 0, 100, 0, 'DiscountRate', 'DiscountRate', 0, 0, 0),
 ('reccln', 'Clients', 10, 'inactv', 'Y', 1, 0, '', 0, 0, 0, 0, 0, 'Inactive', 'Inactive', 0, 0, 0),
 ('reccln', 'Clients', 11, 'contct', 'C', 50, 0, '', 0, 0, 0, 0, 0, 'Contact', 'Contact', 0, 0, 0),
 ('reccln', 'Clients', 12, 'cntds1', 'C', 30, 0, '', 0, 0, 0, 0, 0, 'ContactTitle', 'ContactTitle', 0, 0, 0),
 ('reccln', 'Clients', 13, 'phnnum', 'C', 14, 0, '', 0, 0, 0, 0, 0, 'Phone', 'Phone', 0, 0, 0),
 ('reccln', 'Clients', 14, 'phnext', 'C', 5, 0, '', 0, 0, 0, 0, 0, 'PhoneExtension', 'PhoneExtension', 0, 0, 0),
 ('reccln', 'Clients', 15, 'faxnum', 'C', 14, 0, '', 0, 0, 0, 0, 0, 'Fax', 'Fax', 0, 0, 0),
 ('reccln', 'Clients', 16, 'cllphn', 'C', 14, 0, '', 0, 0, 0, 0, 0, 'CellPhone', 'CellPhone', 0, 0, 0),
 ('reccln', 'Clients', 17, 'pagnum', 'C', 14, 0, '', 0, 0, 0, 0, 0, 'Pager', 'Pager', 0, 0, 0),
 ('reccln', 'Clients', 18, 'e_mail', 'C', 75, 0, '', 0, 0, 0, 0, 0, 'Email', 'Email', 0, 0, 0),
 ('reccln', 'Clients', 19, 'contc2', 'C', 50, 0, '', 0, 0, 0, 0, 0, 'Contact2', 'Contact2', 0, 0, 0),
 ('reccln', 'Clients', 20, 'cntds2', 'C', 30, 0, '', 0, 0, 0, 0, 0, 'ContactTitle2', 'ContactTitle2', 0, 0, 0),
 ('reccln', 'Clients', 21, 'phn002', 'C', 14, 0, '', 0, 0, 0, 0, 0, 'Phone2', 'Phone2', 0, 0, 0),
 ('reccln', 'Clients', 22, 'phext2', 'C', 5, 0, '', 0, 0, 0, 0, 0, 'PhoneExtension2', 'PhoneExtension2', 0, 0, 0),
 ('reccln', 'Clients', 23, 'fax002', 'C', 14, 0, '', 0, 0, 0, 0, 0, 'Fax2', 'Fax2', 0, 0, 0),
 ('reccln', 'Clients', 24, 'cell02', 'C', 14, 0, '', 0, 0, 0, 0, 0, 'CellPhone2', 'CellPhone2', 0, 0, 0),
 ('reccln', 'Clients', 25, 'pagr02', 'C', 14, 0, '', 0, 0, 0, 0, 0, 'Pager2', 'Pager2', 0, 0, 0),
 ('reccln', 'Clients', 26, 'email2', 'C', 75, 0, '', 0, 0, 0, 0, 0, 'Email2', 'Email2', 0, 0, 0),
 ('reccln', 'Clients', 27, 'contc3', 'C', 50, 0, '', 0, 0, 0, 0, 0, 'Contact3', 'Contact3', 0, 0, 0),
 ('reccln', 'Clients', 28, 'cntds3', 'C', 30, 0, '', 0, 0, 0, 0, 0, 'ContactTitle3', 'ContactTitle3', 0, 0, 0),
 ('reccln', 'Clients', 29, 'phn003', 'C', 14, 0, '', 0, 0, 0, 0, 0, 'Phone3', 'Phone3', 0, 0, 0),
 ('reccln', 'Clients', 30, 'phext3', 'C', 5, 0, '', 0, 0, 0, 0, 0, 'PhoneExtension3', 'PhoneExtension3', 0, 0, 0),
 ('reccln', 'Clients', 31, 'fax003', 'C', 14, 0, '', 0, 0, 0, 0, 0, 'Fax3', 'Fax3', 0, 0, 0),
 ('reccln', 'Clients', 32, 'cell03', 'C', 14, 0, '', 0, 0, 0, 0, 0, 'CellPhone3', 'CellPhone3', 0, 0, 0),
 ('reccln', 'Clients', 33, 'pagr03', 'C', 14, 0, '', 0, 0, 0, 0, 0, 'Pager3', 'Pager3', 0, 0, 0),
 ('reccln', 'Clients', 34, 'email3', 'C', 75, 0, '', 0, 0, 0, 0, 0, 'Email3', 'Email3', 0, 0, 0),
 ('clncnt', 'Client Contacts', 1, 'recnum', 'N', 10, 0, 'reccln.recnum', 0, 0, 0, 9999999999, 0, 'ClientNumber', 'ClientNumber', 0, 0, 0),
 ('clncnt', 'Client Contacts', 2, 'linnum', 'N', 5, 0, '', 0, 0, 0, 99999, 0, 'LineNumber', 'LineNumber', 0, 0, 0),
 ('clncnt', 'Client Contacts', 3, 'cntnme', 'C', 50, 0, '', 0, 0, 0, 0, 0, 'ContactName', 'ContactName', 0, 0, 0),
 ('clncnt', 'Client Contacts', 4, 'phnnum', 'C', 14, 0, '', 0, 0, 0, 0, 0, 'Phone', 'Phone', 0, 0, 0),
 ('clncnt', 'Client Contacts', 5, 'e_mail', 'C', 75, 0, '', 0, 0, 0, 0, 0, 'Email', 'Email', 0, 0, 0),
 ('clncnt', 'Client Contacts', 6, 'linref', 'C', 36, 0, '', 0, 0, 0, 0, 1, 'LineReference', 'LineReference', 0, 0, 0),
 ('srvloc', 'Service Locations', 1, 'recnum', 'N', 10, 0, 'reccln.recnum', 0, 0, 0, 9999999999, 0, 'ClientNumber', 'ClientNumber', 0, 0, 0),
 ('srvloc', 'Service Locations', 2, 'locnum', 'N', 5, 0, '', 0, 1, 0, 99999, 0, 'LocationNumber', 'LocationNumber', 0, 0, 0),
 ('srvloc', 'Service Locations', 3, 'locnme', 'C', 50, 0, '', 0, 0, 0, 0, 0, 'Name', 'Name', 0, 0, 0),
 ('srvloc', 'Service Locations', 4, 'addrs1', 'C', 50, 0, '', 0, 0, 0, 0, 0, 'Address1', 'Address1', 0, 0, 0),
 ('srvloc', 'Service Locations', 5, 'ctynme', 'C', 50, 0, '', 0, 0, 0, 0, 0, 'City', 'City', 0, 0, 0),
 ('srveqp', 'Service Equipment', 1, 'recnum', 'N', 10, 0, 'reccln.recnum', 0, 0, 0, 9999999999, 0, 'ClientNumber', 'ClientNumber', 0, 0, 0),
 ('srveqp', 'Service Equipment', 2, 'eqpnum', 'N', 5, 0, '', 0, 1, 0, 99999, 0, 'EquipmentNumber', 'EquipmentNumber', 0, 0, 0),
 ('srveqp', 'Service Equipment', 3, 'eqpnme', 'C', 50, 0, '', 0, 0, 0, 0, 0, 'Name', 'Name', 0, 0, 0),
 ('srveqp', 'Service Equipment', 4, 'locnum', 'N', 5, 0, 'srvloc.locnum', 0, 0, 0, 99999, 0, 'LocationNumber', 'LocationNumber', 0, 0, 0),
 ('srvgeo', 'Client Areas', 1, 'recnum', 'N', 5, 0, '', 0, 1, 0, 99999, 0, 'AreaNumber', 'AreaNumber', 0, 0, 0),
 ('srvgeo', 'Client Areas', 2, 'geonme', 'C', 50, 0, '', 0, 1, 0, 0, 0, 'Name', 'Name', 0, 0, 0),
 ('srvgeo', 'Client Areas', 3, 'geoclr', 'C', 20, 0, '', 0, 0, 0, 0, 0, 'Color', 'Colour', 0, 0, 0),
 ('vndrmt', 'Vendor Remit-To', 1, 'recnum', 'N', 10, 0, 'actpay.recnum', 0, 0, 0, 9999999999, 0, 'VendorNumber', 'VendorNumber', 0, 0, 0),
 ('vndrmt', 'Vendor Remit-To', 2, 'linnum', 'N', 5, 0, '', 0, 0, 0, 99999, 0, 'LineNumber', 'LineNumber', 0, 0, 0),
 ('vndrmt', 'Vendor Remit-To', 3, 'rmtnme', 'C', 50, 0, '', 0, 0, 0, 0, 0, 'Name', 'Name', 0, 0, 0),
 ('vndrmt', 'Vendor Remit-To', 4, 'rmtad1', 'C', 50, 0, '', 0, 0, 0, 0, 0, 'Address1', 'Address1', 0, 0, 0),
 ('vndrmt', 'Vendor Remit-To', 5, 'rmtad2', 'C', 50, 0, '', 0, 0, 0, 0, 0, 'Address2', 'Address2', 0, 0, 0),
 ('vndrmt', 'Vendor Remit-To', 6, 'rmtcty', 'C', 50, 0, '', 0, 0, 0, 0, 0, 'City', 'City', 0, 0, 0),
 ('vndrmt', 'Vendor Remit-To', 7, 'rmtste', 'C', 2, 0, '', 0, 0, 0, 0, 0, 'State', 'Province', 0, 0, 0),
 ('vndrmt', 'Vendor Remit-To', 8, 'rmtzip', 'C', 10, 0, '', 0, 0, 0, 0, 0, 'ZipCode', 'PostalCode', 0, 0, 0),
 ('vndtyp', 'Vendor Types', 1, 'recnum', 'N', 4, 0, '', 0, 1, 0, 9999, 0, 'VendorTypeNumber', 'VendorTypeNumber', 0, 0, 0),
 ('vndtyp', 'Vendor Types', 2, 'typnme', 'C', 30, 0, '', 0, 1, 0, 0, 0, 'Name', 'Name', 0, 0, 0),
 ('employ', 'Employees', 1, 'recnum', 'N', 10, 0, '', 0, 1, 0, 9999999999, 0, 'EmployeeNumber', 'EmployeeNumber', 0, 0, 0),
 ('employ', 'Employees', 2, 'lstnme', 'C', 30, 0, '', 0, 1, 0, 0, 0, 'LastName', 'LastName', 0, 0, 0),
 ('employ', 'Employees', 3, 'fstnme', 'C', 30, 0, '', 0, 0, 0, 0, 0, 'FirstName', 'FirstName', 0, 0, 0),
 ('employ', 'Employees', 4, 'midini', 'C', 1, 0, '', 0, 0, 0, 0, 0, 'MiddleInitial', 'MiddleInitial', 0, 0, 0),
 ('employ', 'Employees', 5, 'fullst', 'C', 64, 0, '', 0, 0, 0, 0, 1, 'FullNameLastFirst', 'FullNameLastFirst', 0, 0, 0),
 ('employ', 'Employees', 6, 'fulfst', 'C', 64, 0, '', 0, 0, 0, 0, 1, 'FullName', 'FullName', 0, 0, 0),
 ('employ', 'Employees', 7, 'admacs', 'Y', 1, 0, '', 0, 0, 0, 0, 0, 'PayrollAdministratorOnly', 'PayrollAdministratorOnly', 0, 0, 0),
 ('employ', 'Employees', 8, 'w4_1_c', 'N', 1, 0, '', 0, 0, 0, 4, 0, 'W4FilingStatus', 'W4FilingStatus', 0, 0, 0),
 ('employ', 'Employees', 9, 'w4_2_c', 'Y', 1, 0, '', 0, 0, 0, 0, 0, 'W4MultipleJobs', 'W4MultipleJobs', 0, 0, 0),
 ('employ', 'Employees', 10, 'w4_3__', 'N', 11, 2, '', 0, 0, 0, 99999999.99, 0, 'W4Dependents', 'W4Dependents', 0, 0, 0),
 ('employ', 'Employees', 11, 'w4_4_a', 'N', 11, 2, '', 0, 0, 0, 99999999.99, 0, 'W4OtherIncome', 'W4OtherIncome', 0, 0, 0),
 ('employ', 'Employees', 12, 'w4_4_b', 'N', 11, 2, '', 0, 0, 0, 99999999.99, 0, 'W4Deductions', 'W4Deductions', 0, 0, 0),
 ('employ', 'Employees', 13, 'w4_4_c', 'N', 11, 2, '', 0, 0, 0, 99999999.99, 0, 'W4ExtraWithholding', 'W4ExtraWithholding', 0, 0, 0),
 ('employ', 'Employees', 14, 'w4_dte', 'D', 10, 0, '', 0, 0, 0, 0, 0, 'W4Date', 'W4Date', 0, 0, 0),
 ('employ', 'Employees', 15, 'w4_exm', 'N', 1, 0, '', 0, 0, 0, 1, 0, 'W4Exempt', 'W4Exempt', 0, 0, 0),
 ('empqtd', 'Employee Calculations', 1, 'recnum', 'N', 10, 0, 'employ.recnum', 0, 0, 0, 9999999999, 0, 'EmployeeNumber', 'EmployeeNumber', 0, 0, 0),
 ('empqtd', 'Employee Calculations', 2, 'clcnum', 'N', 4, 0, 'payded.recnum', 0, 1, 0, 9999, 0, 'CalculationNumber', 'CalculationNumber', 0, 0, 0),
 ('empqtd', 'Employee Calculations', 3, 'active', 'Y', 1, 0, '', 0, 0, 0, 0, 0, 'Active', 'Active', 0, 0, 0),
 ('payded', 'Payroll Calculations', 1, 'recnum', 'N', 4, 0, '', 0, 1, 0, 9999, 0, 'CalculationNumber', 'CalculationNumber', 0, 0, 0),
 ('payded', 'Payroll Calculations', 2, 'clcnme', 'C', 30, 0, '', 0, 1, 0, 0, 0, 'Name', 'Name', 0, 0, 0),
 ('payded', 'Payroll Calculations', 3, 'taxtyp', 'N', 2, 0, '', 0, 0, 0, 99, 0, 'TaxType', 'TaxType', 0, 0, 0),
 ('paytyp', 'Pay Types', 1, 'recnum', 'N', 4, 0, '', 0, 1, 0, 9999, 0, 'PayTypeNumber', 'PayTypeNumber', 0, 0, 0),
 ('paytyp', 'Pay Types', 2, 'typnme', 'C', 30, 0, '', 0, 1, 0, 0, 0, 'Name', 'Name', 0, 0, 0),
 ('paytyp', 'Pay Types', 3, 'systyp', 'N', 2, 0, '', 0, 0, 0, 9, 0, 'SystemType', 'SystemType', 0, 0, 0),
 ('paytyp', 'Pay Types', 4, 'lgract', 'N', 7, 0, 'lgract.recnum', 0, 0, 0, 9999999, 0, 'LedgerAccount', 'LedgerAccount', 0, 0, 0),
 ('paytyp', 'Pay Types', 5, 'subact', 'N', 10, 0, 'lgrsub.recnum', 0, 0, 0, 9999999999, 0, 'Subaccount', 'Subaccount', 0, 0, 0),
 ('actrec', 'Jobs', 1, 'recnum', 'N', 10, 0, '', 0, 1, 0, 9999999999, 0, 'JobNumber', 'JobNumber', 0, 0, 0),
 ('actrec', 'Jobs', 2, 'jobnme', 'C', 50, 0, '', 0, 1, 0, 0, 0, 'Name', 'Name', 0, 0, 0),
 ('actrec', 'Jobs', 3, 'shtnme', 'C', 15, 0, '', 0, 0, 0, 0, 0, 'ShortName', 'ShortName', 0, 0, 0),
 ('actrec', 'Jobs', 4, 'clnnum', 'N', 10, 0, 'reccln.recnum', 0, 0, 0, 9999999999, 0, 'ClientNumber', 'ClientNumber', 0, 0, 0),
 ('actrec', 'Jobs', 5, 'status', 'N', 4, 0, 'jobsts.recnum', 0, 0, 0, 9999, 0, 'JobStatusRef', 'JobStatusRef', 0, 0, 0),
 ('actrec', 'Jobs', 6, 'lgract', 'N', 7, 0, 'lgract.recnum', 0, 0, 0, 9999999, 0, 'IncomeAccount', 'IncomeAccount', 0, 0, 0),
 ('actrec', 'Jobs', 7, 'taxdst', 'N', 4, 0, 'taxdst.recnum', 0, 0, 0, 9999, 0, 'TaxDistrict', 'TaxDistrict', 0, 0, 0),
 ('actrec', 'Jobs', 8, 'retain', 'N', 6, 2, '', 0, 0, 0, 100, 0, 'RetentionRate', 'RetentionRate', 0, 0, 0),
 ('actrec', 'Jobs', 9, 'contct', 'C', 50, 0, '', 0, 0, 0, 0, 0, 'Contact', 'Contact', 0, 0, 0),
 ('actrec', 'Jobs', 10, 'phnnum', 'C', 14, 0, '', 0, 0, 0, 0, 0, 'Phone', 'Phone', 0, 0, 0),
 ('actrec', 'Jobs', 11, 'faxnum', 'C', 14, 0, '', 0, 0, 0, 0, 0, 'Fax', 'Fax', 0, 0, 0),
 ('actrec', 'Jobs', 12, 'usrlst', 'C', 250, 0, '', 0, 0, 0, 0, 1, 'Users', 'Users', 0, 0, 0),
 ('jobphs', 'Job Phases', 1, 'recnum', 'N', 10, 0, 'actrec.recnum', 0, 0, 0, 9999999999, 0, 'JobNumber', 'JobNumber', 0, 0, 0),
 ('jobphs', 'Job Phases', 2, 'phsnum', 'N', 5, 0, '', 0, 1, 0, 99999, 0, 'PhaseNumber', 'PhaseNumber', 0, 0, 0),
 ('jobphs', 'Job Phases', 3, 'phsnme', 'C', 50, 0, '', 0, 0, 0, 0, 0, 'Name', 'Name', 0, 0, 0),
 ('biditm', 'Job Bid Items', 1, 'recnum', 'N', 10, 0, 'actrec.recnum', 0, 0, 0, 9999999999, 0, 'JobNumber', 'JobNumber', 0, 0, 0),
 ('biditm', 'Job Bid Items', 2, 'itmnum', 'N', 5, 0, '', 0, 1, 0, 99999, 0, 'BidItemNumber', 'BidItemNumber', 0, 0, 0),
 ('biditm', 'Job Bid Items', 3, 'dscrpt', 'C', 50, 0, '', 0, 0, 0, 0, 0, 'Description', 'Description', 0, 0, 0),
 ('jobcnt', 'Job Contacts', 1, 'recnum', 'N', 10, 0, 'actrec.recnum', 0, 0, 0, 9999999999, 0, 'JobNumber', 'JobNumber', 0, 0, 0),
 ('jobcnt', 'Job Contacts', 2, 'linnum', 'N', 5, 0, '', 0, 0, 0, 99999, 0, 'LineNumber', 'LineNumber', 0, 0, 0),
 ('jobcnt', 'Job Contacts', 3, 'cntnme', 'C', 50, 0, '', 0, 0, 0, 0, 0, 'ContactName', 'ContactName', 0, 0, 0),
 ('jobcnt', 'Job Contacts', 4, 'phnnum', 'C', 14, 0, '', 0, 0, 0, 0, 0, 'Phone', 'Phone', 0, 0, 0),
 ('jobcnt', 'Job Contacts', 5, 'linref', 'C', 36, 0, '', 0, 0, 0, 0, 1, 'LineReference', 'LineReference', 0, 0, 0),
 ('jobsts', 'Job Statuses', 1, 'recnum', 'N', 4, 0, '', 0, 1, 0, 9999, 0, 'StatusNumber', 'StatusNumber', 0, 0, 0),
 ('jobsts', 'Job Statuses', 2, 'stsnme', 'C', 30, 0, '', 0, 1, 0, 0, 0, 'Name', 'Name', 0, 0, 0),
 ('jobsts', 'Job Statuses', 3, 'sysjob', 'N', 1, 0, '', 0, 1, 1, 6, 0, 'SystemStatus', 'SystemStatus', 0, 0, 0),
 ('lgract', 'Ledger Accounts', 1, 'recnum', 'N', 7, 0, '', 0, 1, 0, 9999999, 0, 'AccountNumber', 'AccountNumber', 0, 0, 0),
 ('lgract', 'Ledger Accounts', 2, 'lngnme', 'C', 50, 0, '', 0, 1, 0, 0, 0, 'Name', 'Name', 0, 0, 0),
 ('lgract', 'Ledger Accounts', 3, 'acttyp', 'N', 2, 0, '', 0, 0, 0, 20, 0, 'AccountType', 'AccountType', 0, 0, 0),
 ('lgract', 'Ledger Accounts', 4, 'subact', 'N', 1, 0, '', 0, 0, 0, 9, 0, 'SubaccountType', 'SubaccountType', 0, 0, 0),
 ('lgract', 'Ledger Accounts', 5, 'inactv', 'Y', 1, 0, '', 0, 0, 0, 0, 0, 'Inactive', 'Inactive', 0, 0, 0),
 ('lgract', 'Ledger Accounts', 6, 'lckedt', 'N', 1, 0, '', 0, 0, 0, 1, 0, 'Locked', 'Locked', 0, 0, 0),
 ('lgrsub', 'Ledger Subaccounts', 1, 'recnum', 'N', 10, 0, '', 0, 1, 0, 9999999999, 0, 'SubaccountNumber', 'SubaccountNumber', 0, 0, 0),
 ('lgrsub', 'Ledger Subaccounts', 2, 'ctract', 'N', 7, 0, 'lgract.recnum', 0, 1, 0, 9999999, 0, 'AccountNumber', 'AccountNumber', 0, 0, 0),
 ('lgrsub', 'Ledger Subaccounts', 3, 'subnme', 'C', 50, 0, '', 0, 1, 0, 0, 0, 'Name', 'Name', 0, 0, 0),
 ('cstcde', 'Cost Codes', 1, 'recnum', 'N', 10, 3, '', 0, 1, 0, 999999.999, 0, 'CostCodeNumber', 'CostCodeNumber', 0, 0, 0),
 ('cstcde', 'Cost Codes', 2, 'cdenme', 'C', 50, 0, '', 0, 1, 0, 0, 0, 'Name', 'Name', 0, 0, 0),
 ('cstcde', 'Cost Codes', 3, 'untdsc', 'C', 8, 0, '', 0, 0, 0, 0, 0, 'Unit', 'Unit', 0, 0, 0),
 ('csttyp', 'Cost Types', 1, 'recnum', 'N', 1, 0, '', 0, 1, 0, 9, 0, 'CostTypeNumber', 'CostTypeNumber', 0, 0, 0),
 ('csttyp', 'Cost Types', 2, 'typnme', 'C', 30, 0, '', 0, 1, 0, 0, 0, 'Name', 'Name', 0, 0, 0),
 ('taxent', 'Tax Entities', 1, 'recnum', 'N', 4, 0, '', 0, 1, 0, 9999, 0, 'TaxEntityNumber', 'TaxEntityNumber', 0, 0, 0),
 ('taxent', 'Tax Entities', 2, 'entnme', 'C', 50, 0, '', 0, 1, 0, 0, 0, 'Name', 'Name', 0, 0, 0),
 ('taxent', 'Tax Entities', 3, 'taxrt1', 'N', 7, 4, '', 0, 0, 0, 100, 0, 'TaxRate', 'TaxRate', 0, 0, 0),
 ('taxent', 'Tax Entities', 4, 'limit1', 'N', 14, 2, '', 0, 0, 0, 99999999999.99, 0, 'TaxLimit', 'TaxLimit', 0, 0, 0),
 ('taxent', 'Tax Entities', 5, 'lmtyp1', 'N', 1, 0, '', 0, 0, 0, 3, 0, 'TaxLimitType', 'TaxLimitType', 0, 0, 0),
 ('taxdst', 'Tax Districts', 1, 'recnum', 'N', 4, 0, '', 0, 1, 0, 9999, 0, 'TaxDistrictNumber', 'TaxDistrictNumber', 0, 0, 0),
 ('taxdst', 'Tax Districts', 2, 'dstnme', 'C', 50, 0, '', 0, 1, 0, 0, 0, 'Name', 'Name', 0, 0, 0),
 ('taxdst', 'Tax Districts', 3, 'entty1', 'N', 4, 0, 'taxent.recnum', 0, 0, 0, 9999, 0, 'TaxEntity1', 'TaxEntity1', 0, 0, 0),
 ('taxdst', 'Tax Districts', 4, 'entty2', 'N', 4, 0, 'taxent.recnum', 0, 0, 0, 9999, 0, 'TaxEntity2', 'TaxEntity2', 0, 0, 0),
 ('taxdst', 'Tax Districts', 5, 'entty3', 'N', 4, 0, 'taxent.recnum', 0, 0, 0, 9999, 0, 'TaxEntity3', 'TaxEntity3', 0, 0, 0),
 ('taxdst', 'Tax Districts', 6, 'entty4', 'N', 4, 0, 'taxent.recnum', 0, 0, 0, 9999, 0, 'TaxEntity4', 'TaxEntity4', 0, 0, 0),
 ('taxdst', 'Tax Districts', 7, 'entty5', 'N', 4, 0, 'taxent.recnum', 0, 0, 0, 9999, 0, 'TaxEntity5', 'TaxEntity5', 0, 0, 0),
 ('taxdst', 'Tax Districts', 8, 'sumrte', 'N', 7, 4, '', 0, 0, 0, 500, 1, 'TotalTaxRate', 'TotalTaxRate', 0, 0, 0),
 ('eqpmnt', 'Equipment', 1, 'recnum', 'N', 10, 0, '', 0, 1, 0, 9999999999, 0, 'EquipmentNumber', 'EquipmentNumber', 0, 0, 0),
 ('eqpmnt', 'Equipment', 2, 'eqpnme', 'C', 50, 0, '', 0, 1, 0, 0, 0, 'Name', 'Name', 0, 0, 0),
 ('eqpmnt', 'Equipment', 3, 'unttyp', 'C', 8, 0, '', 0, 0, 0, 0, 0, 'UnitType', 'UnitType', 0, 0, 0),
 ('eqpmnt', 'Equipment', 4, 'jobnum', 'N', 10, 0, 'actrec.recnum', 0, 0, 0, 9999999999, 0, 'JobNumber', 'JobNumber', 0, 0, 0),
 ('eqpmnt', 'Equipment', 5, 'phsnum', 'N', 5, 0, 'jobphs.phsnum', 0, 0, 0, 99999, 0, 'PhaseNumber', 'PhaseNumber', 0, 0, 0);

-- Custom fields: an object's custom fields are columns of its table named <first four letters>_u, one row
-- per record keyed by the record's _idnum; udfdef describes them (a field-property row each) and usrfld their prompts.
-- Posting periods: lgrprd gives each period of a fiscal year its first and last date.
create table udfdef (tblnam text, fldnme text, fldnum integer, xmltag text, fldtyp text, fldlen integer, flddec integer, lowval numeric, hghval numeric, relfld text, tbldsc text, author text, rptmn1 integer, rptmn2 integer, rptmn3 integer);
alter table usrfld add column usrdsc text;
create table actp_u (_idnum text unique references actpay (_idnum) on delete cascade);
insert into objlib values ('VendorCustomField', 'actp_u', 'Vendor', 'Y', 'Y', 'Y', 'Y', 2, 1, 0);
insert into objkey values ('actp_u', '_idnum', 1, 0);
create table lgrprd (postyr integer, actper integer, begdte date, enddte date);
