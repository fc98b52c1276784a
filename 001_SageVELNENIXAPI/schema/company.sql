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

-- Job documents
-- Parts tkfprt (minord/pkgqty: minimum order and package quantities; labunt: labor units) and assemblies assemb of
-- part lines asmprt, whose extended prices are totalled by cost type (1 material ... 5 other, 6-9 user types).
-- Budgets, proposals, unitary proposals and takeoffs belong to a job; their lines are numbered within a phase
-- (takeoff lines within a bid item and phase; the takeoff handler reads tkflin columns by position, so keep their
-- order). Takeoff variables glbvar name values the line formulas use.
-- A schedule is keyed by its job: tasks schlin, and per task its predecessors schprd, employees schemp,
-- subcontractors schsub, equipment scheqp and dates schdte (tied to the task's schlin row once it is stored).
-- Daily field reports fldrpt with unit lines fdrpun and labor lines fdrpln; daily payroll entries dlypyr, numbered
-- within a pay date.
create table tkfprt (_idnum text unique, recnum numeric, prtnme text, alpnum text, prtunt text, prtcst numeric, csttyp numeric, minord numeric, pkgqty numeric, labunt numeric, labnum numeric, serinv numeric, stkitm numeric);
create table assemb (_idnum text unique, recnum numeric, asmnme text, asmfrm text, matcst numeric, labcst numeric, eqpcst numeric, subcst numeric, othcst numeric, tp6cst numeric, tp7cst numeric, tp8cst numeric, tp9cst numeric, ttlcst numeric);
create table asmprt (_idnum text, _idref text references assemb (_idnum) on delete cascade, recnum numeric, linnum numeric, prtnum numeric, prtnme text, alpnum text, prtunt text, prtqty numeric, prtbil numeric, prttyp numeric, extprc numeric, prtchk text, prtfrm text);
create table budget (_idnum text unique, recnum numeric, jobnum numeric, dscrpt text);
create table bdglin (_idnum text, _idref text references budget (_idnum) on delete cascade, recnum numeric, phsnum numeric, linnum numeric, cstcde numeric, dscrpt text, estunt numeric, untdsc text, untcst numeric, matbdg numeric, labbdg numeric, eqpbdg numeric, subbdg numeric, othbdg numeric, usrcs6 numeric, usrcs7 numeric, usrcs8 numeric, usrcs9 numeric, ttlbdg numeric);
create table propsl (_idnum text unique, recnum numeric, jobnum numeric, dscrpt text);
create table prplin (_idnum text, _idref text references propsl (_idnum) on delete cascade, recnum numeric, phsnum numeric, linnum numeric, dscrpt text, matprp numeric, labprp numeric, eqpprp numeric, subprp numeric, othprp numeric, usrcs6 numeric, usrcs7 numeric, usrcs8 numeric, usrcs9 numeric, ttlprp numeric);
create table untprp (_idnum text unique, recnum numeric, jobnum numeric, dscrpt text, ttlcst numeric);
create table unprln (_idnum text, _idref text references untprp (_idnum) on delete cascade, recnum numeric, phsnum numeric, linnum numeric, dscrpt text, numunt numeric, untdsc text, cstunt numeric, ttlcst numeric);
create table ptotkf (_idnum text unique, recnum numeric, jobnum numeric, dscrpt text);
create table tkflin (_idnum text, _idref text references ptotkf (_idnum) on delete cascade, recnum numeric, itmnum numeric, phsnum numeric, linnum numeric, asmnum numeric, asmchk text, prtnum numeric, alpnum text, dscrpt text, prtunt text, csttyp numeric, linprc numeric, qtyfrm text, ntetxt text, linqty numeric, extqty numeric, taxdst numeric, extttl numeric, ovhmrk numeric, ovhamt numeric, pftmrk numeric, pftamt numeric, slstax numeric, prmvnd numeric, bidprc numeric, pstsbj text, tsknum numeric);
create table glbvar (_idnum text, _idref text references ptotkf (_idnum) on delete cascade, recnum numeric, linnum numeric, abvnme text, glbval numeric);
create table schedl (_idnum text unique, recnum numeric, dscrpt text, strdte date);
create table schlin (_idnum text unique, _idref text references schedl (_idnum) on delete cascade, recnum numeric, linnum numeric, phsnum numeric, tsknum numeric, dscrpt text, strdte date, enddte date);
create table schprd (_idnum text, _idref text references schlin (_idnum) on delete cascade, recnum numeric, recphs numeric, tsknum numeric, jobnum numeric, phsnum numeric, prdnum numeric);
create table schemp (_idnum text, _idref text references schlin (_idnum) on delete cascade, recnum numeric, phsnum numeric, tsknum numeric, empnum numeric);
create table schsub (_idnum text, _idref text references schlin (_idnum) on delete cascade, recnum numeric, phsnum numeric, tsknum numeric, subnum numeric);
create table scheqp (_idnum text, _idref text references schlin (_idnum) on delete cascade, recnum numeric, phsnum numeric, tsknum numeric, eqpnum numeric);
create table schdte (_idnum text, _idref text references schedl (_idnum) on delete cascade, recnum numeric, phsnum numeric, tsknum numeric, schdte date);
create table fldrpt (_idnum text unique, recnum numeric, jobnum numeric, rptdte date, ntetxt text);
create table fdrpun (_idnum text, _idref text references fldrpt (_idnum) on delete cascade, recnum numeric, linnum numeric, jobnum numeric, itmnum numeric, dscrpt text, untqty numeric);
create table fdrpln (_idnum text, _idref text references fldrpt (_idnum) on delete cascade, recnum numeric, linnum numeric, empnum numeric, paytyp numeric, payhrs numeric);
create table dlypyr (_idnum text unique, paydte date, linnum numeric, lineid text, empnum numeric, jobnum numeric, phsnum numeric, wrkord text, paytyp numeric, payhrs numeric, payrte numeric, pcerte numeric, opreqp numeric, eqpunt text);

insert into objlib values
 ('Part', 'tkfprt', '', 'Y', 'Y', 'Y', 'Y', 9, 1, 0),
 ('Assembly', 'assemb', '', 'Y', 'Y', 'Y', 'Y', 9, 2, 0),
 ('AssemblyPart', 'asmprt', 'Assembly', 'Y', 'Y', 'Y', 'Y', 9, 2, 0),
 ('Budget', 'budget', '', 'Y', 'Y', 'Y', 'Y', 6, 5, 0),
 ('BudgetLine', 'bdglin', 'Budget', 'Y', 'Y', 'Y', 'Y', 6, 5, 0),
 ('Proposal', 'propsl', '', 'Y', 'Y', 'Y', 'Y', 9, 4, 0),
 ('ProposalLine', 'prplin', 'Proposal', 'Y', 'Y', 'Y', 'Y', 9, 4, 0),
 ('UnitaryProposal', 'untprp', '', 'Y', 'Y', 'Y', 'Y', 9, 5, 0),
 ('UnitaryProposalLine', 'unprln', 'UnitaryProposal', 'Y', 'Y', 'Y', 'Y', 9, 5, 0),
 ('Takeoff', 'ptotkf', '', 'Y', 'Y', 'Y', 'Y', 9, 3, 0),
 ('TakeoffLine', 'tkflin', 'Takeoff', 'Y', 'Y', 'Y', 'Y', 9, 3, 0),
 ('TakeoffVariable', 'glbvar', 'Takeoff', 'Y', 'Y', 'Y', 'Y', 9, 3, 0),
 ('Schedule', 'schedl', '', 'Y', 'Y', 'Y', 'Y', 6, 6, 0),
 ('ScheduleTask', 'schlin', 'Schedule', 'Y', 'Y', 'Y', 'Y', 6, 6, 0),
 ('SchedulePredecessor', 'schprd', 'Schedule', 'Y', 'Y', 'Y', 'Y', 6, 6, 0),
 ('ScheduleEmployee', 'schemp', 'Schedule', 'Y', 'Y', 'Y', 'Y', 6, 6, 0),
 ('ScheduleSubcontractor', 'schsub', 'Schedule', 'Y', 'Y', 'Y', 'Y', 6, 6, 0),
 ('ScheduleEquipment', 'scheqp', 'Schedule', 'Y', 'Y', 'Y', 'Y', 6, 6, 0),
 ('ScheduleDate', 'schdte', 'Schedule', 'Y', 'Y', 'Y', 'Y', 6, 6, 0),
 ('DailyFieldReport', 'fldrpt', '', 'Y', 'Y', 'Y', 'Y', 6, 7, 0),
 ('DailyFieldReportUnit', 'fdrpun', 'DailyFieldReport', 'Y', 'Y', 'Y', 'Y', 6, 7, 0),
 ('DailyFieldReportLabor', 'fdrpln', 'DailyFieldReport', 'Y', 'Y', 'Y', 'Y', 6, 7, 0),
 ('DailyPayroll', 'dlypyr', '', 'Y', 'Y', 'Y', 'Y', 5, 4, 0);
insert into objkey values
 ('tkfprt', 'recnum', 1, 1), ('assemb', 'recnum', 1, 1), ('asmprt', 'recnum', 1, 0), ('asmprt', 'linnum', 2, 1),
 ('budget', 'recnum', 1, 1), ('bdglin', 'recnum', 1, 0), ('bdglin', 'phsnum', 2, 0), ('bdglin', 'linnum', 3, 1),
 ('propsl', 'recnum', 1, 1), ('prplin', 'recnum', 1, 0), ('prplin', 'phsnum', 2, 0), ('prplin', 'linnum', 3, 1),
 ('untprp', 'recnum', 1, 1), ('unprln', 'recnum', 1, 0), ('unprln', 'phsnum', 2, 0), ('unprln', 'linnum', 3, 1),
 ('ptotkf', 'recnum', 1, 1), ('tkflin', 'recnum', 1, 0), ('tkflin', 'itmnum', 2, 0), ('tkflin', 'phsnum', 3, 0), ('tkflin', 'linnum', 4, 1),
 ('glbvar', 'recnum', 1, 0), ('glbvar', 'linnum', 2, 1),
 ('schedl', 'recnum', 1, 0), ('schlin', 'recnum', 1, 0), ('schlin', 'phsnum', 2, 0), ('schlin', 'tsknum', 3, 0),
 ('schprd', 'recnum', 1, 0), ('schprd', 'recphs', 2, 0), ('schprd', 'tsknum', 3, 0), ('schprd', 'phsnum', 4, 0), ('schprd', 'prdnum', 5, 0), ('schprd', 'jobnum', 6, 0),
 ('schemp', 'recnum', 1, 0), ('schemp', 'phsnum', 2, 0), ('schemp', 'tsknum', 3, 0), ('schemp', 'empnum', 4, 0),
 ('schsub', 'recnum', 1, 0), ('schsub', 'phsnum', 2, 0), ('schsub', 'tsknum', 3, 0), ('schsub', 'subnum', 4, 0),
 ('scheqp', 'recnum', 1, 0), ('scheqp', 'phsnum', 2, 0), ('scheqp', 'tsknum', 3, 0), ('scheqp', 'eqpnum', 4, 0),
 ('schdte', 'recnum', 1, 0), ('schdte', 'phsnum', 2, 0), ('schdte', 'tsknum', 3, 0), ('schdte', 'schdte', 4, 0),
 ('fldrpt', 'recnum', 1, 1), ('fdrpun', 'recnum', 1, 0), ('fdrpun', 'linnum', 2, 1), ('fdrpln', 'recnum', 1, 0), ('fdrpln', 'linnum', 2, 1),
 ('dlypyr', 'paydte', 1, 0), ('dlypyr', 'linnum', 2, 1);
-- Field properties, one row a field: table, number, name, type, length, decimals, relation, required, low, high,
-- editing, xml tag (the same for Canada); the table descriptions come from d.
with d(t, dsc) as (values ('tkfprt', 'Parts'), ('assemb', 'Assemblies'), ('asmprt', 'Assembly Parts'), ('budget', 'Budgets'),
 ('bdglin', 'Budget Lines'), ('propsl', 'Proposals'), ('prplin', 'Proposal Lines'), ('untprp', 'Unitary Proposals'),
 ('unprln', 'Unitary Proposal Lines'), ('ptotkf', 'Takeoffs'), ('tkflin', 'Takeoff Lines'), ('glbvar', 'Takeoff Variables'),
 ('schedl', 'Schedules'), ('schlin', 'Schedule Tasks'), ('schprd', 'Schedule Predecessors'), ('schemp', 'Schedule Employees'),
 ('schsub', 'Schedule Subcontractors'), ('scheqp', 'Schedule Equipment'), ('schdte', 'Schedule Dates'),
 ('fldrpt', 'Daily Field Reports'), ('fdrpun', 'Field Report Units'), ('fdrpln', 'Field Report Labor'), ('dlypyr', 'Daily Payroll')),
v(t, n, f, y, l, c, r, q, lo, hi, e, x) as (values
 ('tkfprt', 1, 'recnum', 'N', 10, 0, '', 1, 0, 9999999999, 0, 'PartNumber'),
 ('tkfprt', 2, 'prtnme', 'C', 50, 0, '', 1, 0, 0, 0, 'Name'),
 ('tkfprt', 3, 'alpnum', 'C', 30, 0, '', 0, 0, 0, 0, 'AlphaNumber'),
 ('tkfprt', 4, 'prtunt', 'C', 8, 0, '', 0, 0, 0, 0, 'Unit'),
 ('tkfprt', 5, 'prtcst', 'N', 14, 4, '', 0, -1e9, 1e9, 0, 'Price'),
 ('tkfprt', 6, 'csttyp', 'N', 1, 0, '', 0, 0, 9, 0, 'CostType'),
 ('tkfprt', 7, 'minord', 'N', 14, 4, '', 0, 0, 1e9, 0, 'MinimumOrder'),
 ('tkfprt', 8, 'pkgqty', 'N', 14, 4, '', 0, 0, 1e9, 0, 'PackageQuantity'),
 ('tkfprt', 9, 'labunt', 'N', 14, 4, '', 0, 0, 1e9, 0, 'LaborUnits'),
 ('tkfprt', 10, 'labnum', 'N', 10, 0, '', 0, 0, 9999999999, 0, 'LaborPart'),
 ('assemb', 1, 'recnum', 'N', 10, 0, '', 1, 0, 9999999999, 0, 'AssemblyNumber'),
 ('assemb', 2, 'asmnme', 'C', 50, 0, '', 1, 0, 0, 0, 'Name'),
 ('assemb', 3, 'asmfrm', 'C', 250, 0, '', 0, 0, 0, 0, 'Formula'),
 ('assemb', 4, 'matcst', 'N', 14, 2, '', 0, -1e11, 1e11, 1, 'MaterialCost'),
 ('assemb', 5, 'labcst', 'N', 14, 2, '', 0, -1e11, 1e11, 1, 'LaborCost'),
 ('assemb', 6, 'eqpcst', 'N', 14, 2, '', 0, -1e11, 1e11, 1, 'EquipmentCost'),
 ('assemb', 7, 'subcst', 'N', 14, 2, '', 0, -1e11, 1e11, 1, 'SubcontractCost'),
 ('assemb', 8, 'othcst', 'N', 14, 2, '', 0, -1e11, 1e11, 1, 'OtherCost'),
 ('assemb', 9, 'tp6cst', 'N', 14, 2, '', 0, -1e11, 1e11, 1, 'CostType6Cost'),
 ('assemb', 10, 'tp7cst', 'N', 14, 2, '', 0, -1e11, 1e11, 1, 'CostType7Cost'),
 ('assemb', 11, 'tp8cst', 'N', 14, 2, '', 0, -1e11, 1e11, 1, 'CostType8Cost'),
 ('assemb', 12, 'tp9cst', 'N', 14, 2, '', 0, -1e11, 1e11, 1, 'CostType9Cost'),
 ('assemb', 13, 'ttlcst', 'N', 14, 2, '', 0, -1e11, 1e11, 1, 'TotalCost'),
 ('asmprt', 1, 'recnum', 'N', 10, 0, '', 0, 0, 9999999999, 0, 'AssemblyNumber'),
 ('asmprt', 2, 'linnum', 'N', 5, 0, '', 0, 0, 99999, 0, 'LineNumber'),
 ('asmprt', 3, 'prtnum', 'N', 10, 0, 'tkfprt.recnum', 1, 0, 9999999999, 0, 'PartNumber'),
 ('asmprt', 4, 'prtnme', 'C', 50, 0, '', 0, 0, 0, 0, 'Description'),
 ('asmprt', 5, 'alpnum', 'C', 30, 0, '', 0, 0, 0, 0, 'AlphaNumber'),
 ('asmprt', 6, 'prtunt', 'C', 8, 0, '', 0, 0, 0, 0, 'Unit'),
 ('asmprt', 7, 'prtqty', 'N', 14, 6, '', 0, -1e9, 1e9, 0, 'Quantity'),
 ('asmprt', 8, 'prtbil', 'N', 14, 6, '', 0, -1e9, 1e9, 0, 'Price'),
 ('asmprt', 9, 'prttyp', 'N', 1, 0, '', 0, 0, 9, 0, 'CostType'),
 ('asmprt', 10, 'extprc', 'N', 14, 2, '', 0, -1e11, 1e11, 1, 'ExtendedPrice'),
 ('asmprt', 11, 'prtchk', 'C', 2, 0, '', 0, 0, 0, 0, 'AttachedToPrevious'),
 ('asmprt', 12, 'prtfrm', 'C', 250, 0, '', 0, 0, 0, 0, 'Formula'),
 ('budget', 1, 'recnum', 'N', 10, 0, '', 1, 0, 9999999999, 0, 'BudgetNumber'),
 ('budget', 2, 'jobnum', 'N', 10, 0, 'actrec.recnum', 1, 0, 9999999999, 0, 'JobNumber'),
 ('budget', 3, 'dscrpt', 'C', 50, 0, '', 0, 0, 0, 0, 'Description'),
 ('bdglin', 1, 'recnum', 'N', 10, 0, 'budget.recnum', 0, 0, 9999999999, 0, 'BudgetNumber'),
 ('bdglin', 2, 'phsnum', 'N', 5, 0, 'jobphs.phsnum', 0, 0, 99999, 0, 'PhaseNumber'),
 ('bdglin', 3, 'linnum', 'N', 5, 0, '', 0, 0, 99999, 0, 'LineNumber'),
 ('bdglin', 4, 'cstcde', 'N', 10, 3, 'cstcde.recnum', 0, 0, 999999.999, 0, 'CostCode'),
 ('bdglin', 5, 'dscrpt', 'C', 50, 0, '', 0, 0, 0, 0, 'Description'),
 ('bdglin', 6, 'estunt', 'N', 14, 4, '', 0, -1e9, 1e9, 0, 'EstimatedUnits'),
 ('bdglin', 7, 'untdsc', 'C', 8, 0, '', 0, 0, 0, 1, 'Unit'),
 ('bdglin', 8, 'untcst', 'N', 14, 4, '', 0, -1e9, 1e9, 1, 'UnitCost'),
 ('bdglin', 9, 'matbdg', 'N', 14, 2, '', 0, -1e11, 1e11, 0, 'Material'),
 ('bdglin', 10, 'labbdg', 'N', 14, 2, '', 0, -1e11, 1e11, 0, 'Labor'),
 ('bdglin', 11, 'eqpbdg', 'N', 14, 2, '', 0, -1e11, 1e11, 0, 'Equipment'),
 ('bdglin', 12, 'subbdg', 'N', 14, 2, '', 0, -1e11, 1e11, 0, 'Subcontract'),
 ('bdglin', 13, 'othbdg', 'N', 14, 2, '', 0, -1e11, 1e11, 0, 'Other'),
 ('bdglin', 14, 'usrcs6', 'N', 14, 2, '', 0, -1e11, 1e11, 0, 'CostType6'),
 ('bdglin', 15, 'usrcs7', 'N', 14, 2, '', 0, -1e11, 1e11, 0, 'CostType7'),
 ('bdglin', 16, 'usrcs8', 'N', 14, 2, '', 0, -1e11, 1e11, 0, 'CostType8'),
 ('bdglin', 17, 'usrcs9', 'N', 14, 2, '', 0, -1e11, 1e11, 0, 'CostType9'),
 ('bdglin', 18, 'ttlbdg', 'N', 14, 2, '', 0, -1e11, 1e11, 1, 'Total'),
 ('propsl', 1, 'recnum', 'N', 10, 0, '', 1, 0, 9999999999, 0, 'ProposalNumber'),
 ('propsl', 2, 'jobnum', 'N', 10, 0, 'actrec.recnum', 1, 0, 9999999999, 0, 'JobNumber'),
 ('propsl', 3, 'dscrpt', 'C', 50, 0, '', 0, 0, 0, 0, 'Description'),
 ('prplin', 1, 'recnum', 'N', 10, 0, 'propsl.recnum', 0, 0, 9999999999, 0, 'ProposalNumber'),
 ('prplin', 2, 'phsnum', 'N', 5, 0, 'jobphs.phsnum', 0, 0, 99999, 0, 'PhaseNumber'),
 ('prplin', 3, 'linnum', 'N', 5, 0, '', 0, 0, 99999, 0, 'LineNumber'),
 ('prplin', 4, 'dscrpt', 'C', 50, 0, '', 0, 0, 0, 0, 'Description'),
 ('prplin', 5, 'matprp', 'N', 14, 2, '', 0, -1e11, 1e11, 0, 'Material'),
 ('prplin', 6, 'labprp', 'N', 14, 2, '', 0, -1e11, 1e11, 0, 'Labor'),
 ('prplin', 7, 'eqpprp', 'N', 14, 2, '', 0, -1e11, 1e11, 0, 'Equipment'),
 ('prplin', 8, 'subprp', 'N', 14, 2, '', 0, -1e11, 1e11, 0, 'Subcontract'),
 ('prplin', 9, 'othprp', 'N', 14, 2, '', 0, -1e11, 1e11, 0, 'Other'),
 ('prplin', 10, 'usrcs6', 'N', 14, 2, '', 0, -1e11, 1e11, 0, 'CostType6'),
 ('prplin', 11, 'usrcs7', 'N', 14, 2, '', 0, -1e11, 1e11, 0, 'CostType7'),
 ('prplin', 12, 'usrcs8', 'N', 14, 2, '', 0, -1e11, 1e11, 0, 'CostType8'),
 ('prplin', 13, 'usrcs9', 'N', 14, 2, '', 0, -1e11, 1e11, 0, 'CostType9'),
 ('prplin', 14, 'ttlprp', 'N', 14, 2, '', 0, -1e11, 1e11, 1, 'Total'),
 ('untprp', 1, 'recnum', 'N', 10, 0, '', 1, 0, 9999999999, 0, 'ProposalNumber'),
 ('untprp', 2, 'jobnum', 'N', 10, 0, 'actrec.recnum', 1, 0, 9999999999, 0, 'JobNumber'),
 ('untprp', 3, 'dscrpt', 'C', 50, 0, '', 0, 0, 0, 0, 'Description'),
 ('untprp', 4, 'ttlcst', 'N', 14, 2, '', 0, -1e11, 1e11, 1, 'Total'),
 ('unprln', 1, 'recnum', 'N', 10, 0, 'untprp.recnum', 0, 0, 9999999999, 0, 'ProposalNumber'),
 ('unprln', 2, 'phsnum', 'N', 5, 0, 'jobphs.phsnum', 0, 0, 99999, 0, 'PhaseNumber'),
 ('unprln', 3, 'linnum', 'N', 5, 0, '', 0, 0, 99999, 0, 'LineNumber'),
 ('unprln', 4, 'dscrpt', 'C', 50, 0, '', 0, 0, 0, 0, 'Description'),
 ('unprln', 5, 'numunt', 'N', 14, 4, '', 0, -1e9, 1e9, 0, 'Units'),
 ('unprln', 6, 'untdsc', 'C', 8, 0, '', 0, 0, 0, 0, 'Unit'),
 ('unprln', 7, 'cstunt', 'N', 14, 4, '', 0, -1e9, 1e9, 0, 'UnitPrice'),
 ('unprln', 8, 'ttlcst', 'N', 14, 2, '', 0, -1e11, 1e11, 1, 'Total'),
 ('ptotkf', 1, 'recnum', 'N', 10, 0, '', 1, 0, 9999999999, 0, 'TakeoffNumber'),
 ('ptotkf', 2, 'jobnum', 'N', 10, 0, 'actrec.recnum', 0, 0, 9999999999, 0, 'JobNumber'),
 ('ptotkf', 3, 'dscrpt', 'C', 50, 0, '', 0, 0, 0, 0, 'Description'),
 ('tkflin', 1, 'recnum', 'N', 10, 0, 'ptotkf.recnum', 0, 0, 9999999999, 0, 'TakeoffNumber'),
 ('tkflin', 2, 'itmnum', 'N', 5, 0, '', 0, 0, 99999, 0, 'BidItemNumber'),
 ('tkflin', 3, 'phsnum', 'N', 5, 0, '', 0, 0, 99999, 0, 'PhaseNumber'),
 ('tkflin', 4, 'linnum', 'N', 5, 0, '', 0, 0, 99999, 0, 'LineNumber'),
 ('tkflin', 5, 'asmnum', 'N', 10, 0, 'assemb.recnum', 0, 0, 9999999999, 0, 'AssemblyNumber'),
 ('tkflin', 6, 'asmchk', 'C', 2, 0, '', 0, 0, 0, 0, 'AttachedToAssembly'),
 ('tkflin', 7, 'prtnum', 'N', 10, 0, 'tkfprt.recnum', 0, 0, 9999999999, 0, 'PartNumber'),
 ('tkflin', 8, 'alpnum', 'C', 30, 0, '', 0, 0, 0, 0, 'AlphaNumber'),
 ('tkflin', 9, 'dscrpt', 'C', 50, 0, '', 0, 0, 0, 0, 'Description'),
 ('tkflin', 10, 'prtunt', 'C', 8, 0, '', 0, 0, 0, 0, 'Unit'),
 ('tkflin', 11, 'csttyp', 'N', 1, 0, '', 0, 0, 9, 0, 'CostType'),
 ('tkflin', 12, 'linprc', 'N', 14, 4, '', 0, -1e9, 1e9, 0, 'Price'),
 ('tkflin', 13, 'qtyfrm', 'C', 250, 0, '', 0, 0, 0, 0, 'Formula'),
 ('tkflin', 14, 'ntetxt', 'C', 50, 0, '', 0, 0, 0, 0, 'Notes'),
 ('tkflin', 15, 'linqty', 'N', 14, 4, '', 0, -1e9, 1e9, 0, 'Quantity'),
 ('tkflin', 16, 'extqty', 'N', 14, 4, '', 0, -1e9, 1e9, 1, 'ExtendedQuantity'),
 ('tkflin', 17, 'taxdst', 'N', 4, 0, 'taxdst.recnum', 0, 0, 9999, 0, 'TaxDistrict'),
 ('tkflin', 18, 'extttl', 'N', 14, 2, '', 0, -1e11, 1e11, 1, 'ExtendedTotal'),
 ('tkflin', 19, 'ovhmrk', 'N', 9, 4, '', 0, -1e4, 1e4, 0, 'OverheadPercent'),
 ('tkflin', 20, 'ovhamt', 'N', 14, 2, '', 0, -1e11, 1e11, 1, 'OverheadAmount'),
 ('tkflin', 21, 'pftmrk', 'N', 9, 4, '', 0, -1e4, 1e4, 0, 'ProfitPercent'),
 ('tkflin', 22, 'pftamt', 'N', 14, 2, '', 0, -1e11, 1e11, 1, 'ProfitAmount'),
 ('tkflin', 23, 'slstax', 'N', 14, 2, '', 0, -1e11, 1e11, 1, 'SalesTax'),
 ('tkflin', 24, 'prmvnd', 'N', 10, 0, 'actpay.recnum', 0, 0, 9999999999, 0, 'VendorNumber'),
 ('tkflin', 25, 'bidprc', 'N', 14, 2, '', 0, -1e11, 1e11, 1, 'BidPrice'),
 ('tkflin', 26, 'pstsbj', 'Y', 1, 0, '', 0, 0, 0, 0, 'SubjectToPST'),
 ('tkflin', 27, 'tsknum', 'N', 5, 0, '', 0, 0, 99999, 0, 'TaskNumber'),
 ('glbvar', 1, 'recnum', 'N', 10, 0, 'ptotkf.recnum', 0, 0, 9999999999, 0, 'TakeoffNumber'),
 ('glbvar', 2, 'linnum', 'N', 5, 0, '', 0, 0, 99999, 0, 'LineNumber'),
 ('glbvar', 3, 'abvnme', 'C', 10, 0, '', 1, 0, 0, 0, 'Name'),
 ('glbvar', 4, 'glbval', 'N', 14, 4, '', 0, -1e9, 1e9, 0, 'Value'),
 ('schedl', 1, 'recnum', 'N', 10, 0, 'actrec.recnum', 1, 0, 9999999999, 0, 'JobNumber'),
 ('schedl', 2, 'dscrpt', 'C', 50, 0, '', 0, 0, 0, 0, 'Description'),
 ('schedl', 3, 'strdte', 'D', 10, 0, '', 0, 0, 0, 0, 'StartDate'),
 ('schlin', 1, 'recnum', 'N', 10, 0, 'schedl.recnum', 0, 0, 9999999999, 0, 'JobNumber'),
 ('schlin', 2, 'linnum', 'N', 5, 0, '', 0, 0, 99999, 0, 'LineNumber'),
 ('schlin', 3, 'phsnum', 'N', 5, 0, 'jobphs.phsnum', 0, 0, 99999, 0, 'PhaseNumber'),
 ('schlin', 4, 'tsknum', 'N', 5, 0, '', 1, 0, 99999, 0, 'TaskNumber'),
 ('schlin', 5, 'dscrpt', 'C', 50, 0, '', 0, 0, 0, 0, 'Description'),
 ('schlin', 6, 'strdte', 'D', 10, 0, '', 0, 0, 0, 0, 'StartDate'),
 ('schlin', 7, 'enddte', 'D', 10, 0, '', 0, 0, 0, 0, 'FinishDate'),
 ('schprd', 1, 'recnum', 'N', 10, 0, 'schedl.recnum', 0, 0, 9999999999, 0, 'JobNumber'),
 ('schprd', 2, 'recphs', 'N', 5, 0, '', 0, 0, 99999, 0, 'PhaseNumber'),
 ('schprd', 3, 'tsknum', 'N', 5, 0, '', 1, 0, 99999, 0, 'TaskNumber'),
 ('schprd', 4, 'jobnum', 'N', 10, 0, 'actrec.recnum', 0, 0, 9999999999, 0, 'PredecessorJob'),
 ('schprd', 5, 'phsnum', 'N', 5, 0, '', 0, 0, 99999, 0, 'PredecessorPhase'),
 ('schprd', 6, 'prdnum', 'N', 5, 0, '', 1, 0, 99999, 0, 'PredecessorTask'),
 ('schemp', 1, 'recnum', 'N', 10, 0, 'schedl.recnum', 0, 0, 9999999999, 0, 'JobNumber'),
 ('schemp', 2, 'phsnum', 'N', 5, 0, '', 0, 0, 99999, 0, 'PhaseNumber'),
 ('schemp', 3, 'tsknum', 'N', 5, 0, '', 1, 0, 99999, 0, 'TaskNumber'),
 ('schemp', 4, 'empnum', 'N', 10, 0, 'employ.recnum', 1, 0, 9999999999, 0, 'EmployeeNumber'),
 ('schsub', 1, 'recnum', 'N', 10, 0, 'schedl.recnum', 0, 0, 9999999999, 0, 'JobNumber'),
 ('schsub', 2, 'phsnum', 'N', 5, 0, '', 0, 0, 99999, 0, 'PhaseNumber'),
 ('schsub', 3, 'tsknum', 'N', 5, 0, '', 1, 0, 99999, 0, 'TaskNumber'),
 ('schsub', 4, 'subnum', 'N', 10, 0, 'actpay.recnum', 1, 0, 9999999999, 0, 'VendorNumber'),
 ('scheqp', 1, 'recnum', 'N', 10, 0, 'schedl.recnum', 0, 0, 9999999999, 0, 'JobNumber'),
 ('scheqp', 2, 'phsnum', 'N', 5, 0, '', 0, 0, 99999, 0, 'PhaseNumber'),
 ('scheqp', 3, 'tsknum', 'N', 5, 0, '', 1, 0, 99999, 0, 'TaskNumber'),
 ('scheqp', 4, 'eqpnum', 'N', 10, 0, 'eqpmnt.recnum', 1, 0, 9999999999, 0, 'EquipmentNumber'),
 ('schdte', 1, 'recnum', 'N', 10, 0, 'schedl.recnum', 0, 0, 9999999999, 0, 'JobNumber'),
 ('schdte', 2, 'phsnum', 'N', 5, 0, '', 0, 0, 99999, 0, 'PhaseNumber'),
 ('schdte', 3, 'tsknum', 'N', 5, 0, '', 1, 0, 99999, 0, 'TaskNumber'),
 ('schdte', 4, 'schdte', 'D', 10, 0, '', 1, 0, 0, 0, 'Date'),
 ('fldrpt', 1, 'recnum', 'N', 10, 0, '', 1, 0, 9999999999, 0, 'ReportNumber'),
 ('fldrpt', 2, 'jobnum', 'N', 10, 0, 'actrec.recnum', 1, 0, 9999999999, 0, 'JobNumber'),
 ('fldrpt', 3, 'rptdte', 'D', 10, 0, '', 0, 0, 0, 0, 'ReportDate'),
 ('fldrpt', 4, 'ntetxt', 'C', 250, 0, '', 0, 0, 0, 0, 'Notes'),
 ('fdrpun', 1, 'recnum', 'N', 10, 0, 'fldrpt.recnum', 0, 0, 9999999999, 0, 'ReportNumber'),
 ('fdrpun', 2, 'linnum', 'N', 5, 0, '', 0, 0, 99999, 0, 'LineNumber'),
 ('fdrpun', 3, 'jobnum', 'N', 10, 0, 'actrec.recnum', 0, 0, 9999999999, 1, 'JobNumber'),
 ('fdrpun', 4, 'itmnum', 'N', 5, 0, 'biditm.itmnum', 0, 0, 99999, 0, 'BidItemNumber'),
 ('fdrpun', 5, 'dscrpt', 'C', 50, 0, '', 0, 0, 0, 0, 'Description'),
 ('fdrpun', 6, 'untqty', 'N', 14, 4, '', 0, -1e9, 1e9, 0, 'Units'),
 ('fdrpln', 1, 'recnum', 'N', 10, 0, 'fldrpt.recnum', 0, 0, 9999999999, 0, 'ReportNumber'),
 ('fdrpln', 2, 'linnum', 'N', 5, 0, '', 0, 0, 99999, 0, 'LineNumber'),
 ('fdrpln', 3, 'empnum', 'N', 10, 0, 'employ.recnum', 0, 0, 9999999999, 0, 'EmployeeNumber'),
 ('fdrpln', 4, 'paytyp', 'N', 4, 0, 'paytyp.recnum', 0, 0, 9999, 0, 'PayTypeRef'),
 ('fdrpln', 5, 'payhrs', 'N', 7, 2, '', 0, -9999.99, 9999.99, 0, 'Hours'),
 ('dlypyr', 1, 'paydte', 'D', 10, 0, '', 1, 0, 0, 0, 'PayDate'),
 ('dlypyr', 2, 'linnum', 'N', 10, 0, '', 0, 0, 9999999999, 1, 'LineNumber'),
 ('dlypyr', 3, 'lineid', 'C', 32, 0, '', 0, 0, 0, 1, 'LineId'),
 ('dlypyr', 4, 'empnum', 'N', 10, 0, 'employ.recnum', 1, 0, 9999999999, 0, 'EmployeeNumber'),
 ('dlypyr', 5, 'jobnum', 'N', 10, 0, 'actrec.recnum', 0, 0, 9999999999, 0, 'JobNumber'),
 ('dlypyr', 6, 'phsnum', 'N', 5, 0, 'jobphs.phsnum', 0, 0, 99999, 0, 'PhaseNumber'),
 ('dlypyr', 7, 'wrkord', 'C', 20, 0, '', 0, 0, 0, 0, 'WorkOrder'),
 ('dlypyr', 8, 'paytyp', 'N', 4, 0, 'paytyp.recnum', 0, 0, 9999, 0, 'PayTypeRef'),
 ('dlypyr', 9, 'payhrs', 'N', 7, 2, '', 0, -9999.99, 9999.99, 0, 'Hours'),
 ('dlypyr', 10, 'payrte', 'N', 11, 4, '', 0, 0, 999999.9999, 0, 'PayRate'),
 ('dlypyr', 11, 'pcerte', 'N', 11, 4, '', 0, 0, 999999.9999, 0, 'PieceRate'),
 ('dlypyr', 12, 'opreqp', 'N', 10, 0, 'eqpmnt.recnum', 0, 0, 9999999999, 0, 'OperatedEquipment'),
 ('dlypyr', 13, 'eqpunt', 'C', 8, 0, '', 0, 0, 0, 1, 'EquipmentUnit'))
insert into fldprp select v.t, dsc, n, f, y, l, c, r, 0, q, lo, hi, e, x, x, 0, 0, 0 from v join d on d.t = v.t;

-- Commitments and service
-- PurchaseOrder: pchord with its lines pcorln (rcvdte, currnt and cancel are quantities on a line, amounts on the order).
-- Subcontract: subcon with its lines sbcnln; a line's change sums the approved change-order lines (sbcgln) tied to it by
-- linref, billed the A/P invoice lines. RequestForProposal: reqprp with its lines rqprln. ChangeOrder: prmchg with its
-- prime lines pmcgln and its subcontract lines sbcgln (status 1 approved; chgsts 1 changes the subcontract line vndctc,
-- ctclin). WorkOrder: srvinv with its lines srvlin (a line with asmnum leads a kit; asmchk L multiplies a line by the
-- kit's quantity, R by the line before).
-- Canadian sales tax rates of a province (ca_tax; pstcmp = 1: PST on the amount plus GST, qstpad = 1: the PST is paid
-- back, so no cost) and a client's exemptions from them (reccln.catxex = 1 GST and HST, pstexm = 1 PST); over-budget
-- settings (bdgwrn) per transaction type (the JobWarnings.TransactionType name) and vendor (0 = all): msgtyp 0 none,
-- 1 warning, 2 error; toltyp 1 any overage, 2 amount, 3 percent, 4 the lesser of the percent and tolmax. Job
-- costs and A/P invoices belong to the ledger postings: each is made here only where it is not made first, with the
-- fields these read.
create table pchord (_idnum text unique, recnum numeric, ordnum text, dscrpt text, vndnum numeric, jobnum numeric, phsnum numeric, status numeric, issdat date, issbch numeric, taxdst numeric, rcvdte numeric, currnt numeric, cancel numeric, pchbal numeric, subttl numeric, slstax numeric, pchttl numeric, gstamt numeric, pstamt numeric, hstamt numeric, expcst numeric);
create table pcorln (_idnum text, _idref text references pchord (_idnum) on delete cascade, recnum numeric, linnum numeric, prtnum numeric, prtdsc text, linqty numeric, linprc numeric, extttl numeric, rcvdte numeric, currnt numeric, cancel numeric, cstcde numeric, csttyp numeric, lgract numeric, invloc numeric, taxabl text, gstsbj text, pstsbj text, hstsbj text);
create table subcon (_idnum text unique, recnum numeric, ctcnum text, dscrpt text, vndnum numeric, jobnum numeric, phsnum numeric, status numeric, rtnrte numeric, paysts numeric, cntttl numeric, chgttl numeric, ctcttl numeric, invttl numeric, balttl numeric, gstamt numeric, pstamt numeric, hstamt numeric);
create table sbcnln (_idnum text, _idref text references subcon (_idnum) on delete cascade, recnum numeric, linnum numeric, dscrpt text, cstcde numeric, csttyp numeric, amount numeric, change numeric, cntrct numeric, billed numeric, remain numeric, linref text, gstsbj text, pstsbj text, hstsbj text);
create table reqprp (_idnum text unique, recnum numeric, dscrpt text, jobnum numeric, taxdst numeric, subttl numeric, slstax numeric, reqttl numeric);
create table rqprln (_idnum text, _idref text references reqprp (_idnum) on delete cascade, recnum numeric, linnum numeric, dscrpt text, linqty numeric, linprc numeric, extttl numeric, taxabl text);
create table prmchg (_idnum text unique, recnum numeric, dscrpt text, jobnum numeric, phsnum numeric, status numeric, aprdte date, actper numeric, postyr numeric, estamt numeric, estovh numeric, reqamt numeric, reqpft numeric, appamt numeric, cstamt numeric, ovhamt numeric, pftamt numeric, mrgamt numeric);
create table pmcgln (_idnum text, _idref text references prmchg (_idnum) on delete cascade, recnum numeric, linnum numeric, dscrpt text, estamt numeric, ovhmrk numeric, pftmrk numeric, reqprc numeric, aprprc numeric);
create table sbcgln (_idnum text, _idref text references prmchg (_idnum) on delete cascade, recnum numeric, linnum numeric, dscrpt text, vndnum numeric, vndctc numeric, ctclin numeric, cstcde numeric, csttyp numeric, bdgprc numeric, ovhmrk numeric, chgsts numeric, linref text);
create table srvinv (_idnum text unique, recnum numeric, ordnum text, jobnum numeric, invnum text, dscrpt text, clnnum numeric, locnum numeric, status numeric, actper numeric, postyr numeric, taxdst numeric, exmnum text, state_ text, taxabl numeric, nontax numeric, slstax numeric, invamt numeric, invttl numeric, depost numeric, dsctkn numeric, amtpad numeric, ttlpad numeric, invbal numeric, invnet numeric, dscavl numeric, gstrte numeric, pstrte numeric, hstrte numeric, pstcmp numeric, gstsbj numeric, pstsbj numeric, hstsbj numeric, gstamt numeric, pstamt numeric, hstamt numeric);
create table srvlin (_idnum text, _idref text references srvinv (_idnum) on delete cascade, recnum numeric, linnum numeric, dscrpt text, clnnum numeric, eqpnum numeric, asmnum numeric, asmchk text, prtqty numeric, prtprc numeric, extqty numeric, extprc numeric, slstax text, gstsbj text, pstsbj text, hstsbj text, gstamt numeric, pstamt numeric, hstamt numeric);
create table ca_tax (prvabr text, gstrte numeric, pstrte numeric, hstrte numeric, pstcmp numeric, qstpad numeric, ptclac numeric, gtclac numeric);
alter table reccln add column catxex numeric;
alter table reccln add column pstexm numeric;
create table bdgwrn (trntyp text, vndnum numeric, msgtyp numeric, toltyp numeric, tolamt numeric, tolpct numeric, tolmax numeric);
create table if not exists jobcst (jobnum numeric, phsnum numeric, cstcde numeric, csttyp numeric, cstamt numeric, status numeric);
create table if not exists acpinv (recnum numeric, pchord text, invtyp numeric, status numeric);
create table if not exists apivln (recnum numeric, linref text, extttl numeric);
insert into objlib values
 ('PurchaseOrder', 'pchord', '', 'Y', 'Y', 'Y', 'Y', 6, 6, 0),
 ('PurchaseOrderLine', 'pcorln', 'PurchaseOrder', 'Y', 'Y', 'Y', 'Y', 6, 6, 0),
 ('Subcontract', 'subcon', '', 'Y', 'Y', 'Y', 'Y', 6, 7, 0),
 ('SubcontractLine', 'sbcnln', 'Subcontract', 'Y', 'Y', 'Y', 'Y', 6, 7, 0),
 ('RequestForProposal', 'reqprp', '', 'Y', 'Y', 'Y', 'Y', 6, 8, 0),
 ('RequestForProposalLine', 'rqprln', 'RequestForProposal', 'Y', 'Y', 'Y', 'Y', 6, 8, 0),
 ('ChangeOrder', 'prmchg', '', 'Y', 'Y', 'Y', 'Y', 6, 4, 0),
 ('ChangeOrderLine', 'pmcgln', 'ChangeOrder', 'Y', 'Y', 'Y', 'Y', 6, 4, 0),
 ('ChangeOrderSubcontractLine', 'sbcgln', 'ChangeOrder', 'Y', 'Y', 'Y', 'Y', 6, 4, 0),
 ('WorkOrder', 'srvinv', '', 'Y', 'Y', 'Y', 'Y', 11, 2, 0),
 ('WorkOrderLine', 'srvlin', 'WorkOrder', 'Y', 'Y', 'Y', 'Y', 11, 2, 0);
insert into objkey values
 ('pchord', 'recnum', 1, 1), ('pcorln', 'recnum', 1, 0), ('pcorln', 'linnum', 2, 1), ('subcon', 'recnum', 1, 1), ('sbcnln', 'recnum', 1, 0), ('sbcnln', 'linnum', 2, 1),
 ('reqprp', 'recnum', 1, 1), ('rqprln', 'recnum', 1, 0), ('rqprln', 'linnum', 2, 1), ('prmchg', 'recnum', 1, 1), ('pmcgln', 'recnum', 1, 0), ('pmcgln', 'linnum', 2, 1),
 ('sbcgln', 'recnum', 1, 0), ('sbcgln', 'linnum', 2, 1), ('srvinv', 'recnum', 1, 1), ('srvlin', 'recnum', 1, 0), ('srvlin', 'linnum', 2, 1);
-- Field properties, one row a field: table, number, name, type, length, decimals, relation, required, low, high,
-- editing, xml tag (the same for Canada); the table descriptions come from d.
with d(t, dsc) as (values ('tkfprt', 'Parts'), ('reccln', 'Clients'), ('pchord', 'Purchase Orders'),
 ('pcorln', 'Purchase Order Lines'), ('subcon', 'Subcontracts'), ('sbcnln', 'Subcontract Lines'),
 ('reqprp', 'Requests for Proposal'), ('rqprln', 'Request for Proposal Lines'), ('prmchg', 'Change Orders'),
 ('pmcgln', 'Change Order Lines'), ('sbcgln', 'Change Order Subcontract Lines'), ('srvinv', 'Work Orders'),
 ('srvlin', 'Work Order Lines')),
v(t, n, f, y, l, c, r, q, lo, hi, e, x) as (values
 ('tkfprt', 11, 'serinv', 'N', 1, 0, '', 0, 0, 1, 0, 'Serialized'),
 ('tkfprt', 12, 'stkitm', 'N', 1, 0, '', 0, 0, 1, 0, 'StockItem'),
 ('reccln', 35, 'catxex', 'N', 1, 0, '', 0, 0, 1, 0, 'GSTExempt'),
 ('reccln', 36, 'pstexm', 'N', 1, 0, '', 0, 0, 1, 0, 'PSTExempt'),
 ('pchord', 1, 'recnum', 'N', 10, 0, '', 1, 0, 9999999999, 0, 'RecordNumber'),
 ('pchord', 2, 'ordnum', 'C', 20, 0, '', 0, 0, 0, 0, 'OrderNumber'),
 ('pchord', 3, 'dscrpt', 'C', 50, 0, '', 0, 0, 0, 0, 'Description'),
 ('pchord', 4, 'vndnum', 'N', 10, 0, 'actpay.recnum', 0, 0, 9999999999, 2, 'VendorNumber'),
 ('pchord', 5, 'jobnum', 'N', 10, 0, 'actrec.recnum', 0, 0, 9999999999, 2, 'JobNumber'),
 ('pchord', 6, 'phsnum', 'N', 5, 0, 'jobphs.phsnum', 0, 0, 99999, 2, 'PhaseNumber'),
 ('pchord', 7, 'status', 'N', 1, 0, '', 0, 0, 6, 0, 'Status'),
 ('pchord', 8, 'issdat', 'D', 10, 0, '', 0, 0, 0, 0, 'IssueDate'),
 ('pchord', 9, 'issbch', 'N', 10, 0, '', 0, 0, 9999999999, 0, 'IssueBatch'),
 ('pchord', 10, 'taxdst', 'N', 4, 0, 'taxdst.recnum', 0, 0, 9999, 0, 'TaxDistrict'),
 ('pchord', 11, 'rcvdte', 'N', 14, 2, '', 0, -1e11, 1e11, 1, 'Received'),
 ('pchord', 12, 'currnt', 'N', 14, 2, '', 0, -1e11, 1e11, 1, 'Current'),
 ('pchord', 13, 'cancel', 'N', 14, 2, '', 0, -1e11, 1e11, 1, 'Canceled'),
 ('pchord', 14, 'pchbal', 'N', 14, 2, '', 0, -1e11, 1e11, 1, 'Balance'),
 ('pchord', 15, 'subttl', 'N', 14, 2, '', 0, -1e11, 1e11, 1, 'Subtotal'),
 ('pchord', 16, 'slstax', 'N', 14, 2, '', 0, -1e11, 1e11, 1, 'SalesTax'),
 ('pchord', 17, 'pchttl', 'N', 14, 2, '', 0, -1e11, 1e11, 1, 'Total'),
 ('pchord', 18, 'gstamt', 'N', 14, 2, '', 0, -1e11, 1e11, 1, 'GST'),
 ('pchord', 19, 'pstamt', 'N', 14, 2, '', 0, -1e11, 1e11, 1, 'PST'),
 ('pchord', 20, 'hstamt', 'N', 14, 2, '', 0, -1e11, 1e11, 1, 'HST'),
 ('pchord', 21, 'expcst', 'N', 14, 2, '', 0, -1e11, 1e11, 1, 'ExpectedCost'),
 ('pcorln', 1, 'recnum', 'N', 10, 0, 'pchord.recnum', 0, 0, 9999999999, 0, 'RecordNumber'),
 ('pcorln', 2, 'linnum', 'N', 5, 0, '', 0, 0, 99999, 0, 'LineNumber'),
 ('pcorln', 3, 'prtnum', 'N', 10, 0, 'tkfprt.recnum', 0, 0, 9999999999, 0, 'PartNumber'),
 ('pcorln', 4, 'prtdsc', 'C', 50, 0, '', 0, 0, 0, 0, 'Description'),
 ('pcorln', 5, 'linqty', 'N', 12, 4, '', 0, -1e9, 1e9, 0, 'Quantity'),
 ('pcorln', 6, 'linprc', 'N', 14, 4, '', 0, -1e10, 1e10, 0, 'Price'),
 ('pcorln', 7, 'extttl', 'N', 14, 2, '', 0, -1e11, 1e11, 1, 'ExtendedTotal'),
 ('pcorln', 8, 'rcvdte', 'N', 12, 4, '', 0, -1e9, 1e9, 0, 'Received'),
 ('pcorln', 9, 'currnt', 'N', 12, 4, '', 0, -1e9, 1e9, 0, 'Current'),
 ('pcorln', 10, 'cancel', 'N', 12, 4, '', 0, -1e9, 1e9, 0, 'Canceled'),
 ('pcorln', 11, 'cstcde', 'N', 10, 3, 'cstcde.recnum', 0, 0, 999999.999, 0, 'CostCode'),
 ('pcorln', 12, 'csttyp', 'N', 1, 0, 'csttyp.recnum', 0, 0, 9, 0, 'CostType'),
 ('pcorln', 13, 'lgract', 'N', 7, 0, 'lgract.recnum', 0, 0, 9999999, 0, 'LedgerAccount'),
 ('pcorln', 14, 'invloc', 'N', 4, 0, '', 0, 0, 9999, 0, 'InventoryLocation'),
 ('pcorln', 15, 'taxabl', 'Y', 1, 0, '', 0, 0, 0, 0, 'Taxable'),
 ('pcorln', 16, 'gstsbj', 'Y', 1, 0, '', 0, 0, 0, 0, 'GSTSubject'),
 ('pcorln', 17, 'pstsbj', 'Y', 1, 0, '', 0, 0, 0, 0, 'PSTSubject'),
 ('pcorln', 18, 'hstsbj', 'Y', 1, 0, '', 0, 0, 0, 0, 'HSTSubject'),
 ('subcon', 1, 'recnum', 'N', 10, 0, '', 1, 0, 9999999999, 0, 'RecordNumber'),
 ('subcon', 2, 'ctcnum', 'C', 20, 0, '', 0, 0, 0, 0, 'ContractNumber'),
 ('subcon', 3, 'dscrpt', 'C', 50, 0, '', 0, 0, 0, 0, 'Description'),
 ('subcon', 4, 'vndnum', 'N', 10, 0, 'actpay.recnum', 0, 0, 9999999999, 0, 'VendorNumber'),
 ('subcon', 5, 'jobnum', 'N', 10, 0, 'actrec.recnum', 0, 0, 9999999999, 0, 'JobNumber'),
 ('subcon', 6, 'phsnum', 'N', 5, 0, 'jobphs.phsnum', 0, 0, 99999, 0, 'PhaseNumber'),
 ('subcon', 7, 'status', 'N', 1, 0, '', 0, 0, 6, 0, 'Status'),
 ('subcon', 8, 'rtnrte', 'N', 6, 2, '', 0, 0, 100, 0, 'RetentionRate'),
 ('subcon', 9, 'paysts', 'N', 1, 0, '', 0, 0, 9, 0, 'PayStatus'),
 ('subcon', 10, 'cntttl', 'N', 14, 2, '', 0, -1e11, 1e11, 1, 'OriginalTotal'),
 ('subcon', 11, 'chgttl', 'N', 14, 2, '', 0, -1e11, 1e11, 1, 'ChangesTotal'),
 ('subcon', 12, 'ctcttl', 'N', 14, 2, '', 0, -1e11, 1e11, 1, 'ContractTotal'),
 ('subcon', 13, 'invttl', 'N', 14, 2, '', 0, -1e11, 1e11, 1, 'BilledTotal'),
 ('subcon', 14, 'balttl', 'N', 14, 2, '', 0, -1e11, 1e11, 1, 'RemainingTotal'),
 ('subcon', 15, 'gstamt', 'N', 14, 2, '', 0, -1e11, 1e11, 1, 'GST'),
 ('subcon', 16, 'pstamt', 'N', 14, 2, '', 0, -1e11, 1e11, 1, 'PST'),
 ('subcon', 17, 'hstamt', 'N', 14, 2, '', 0, -1e11, 1e11, 1, 'HST'),
 ('sbcnln', 1, 'recnum', 'N', 10, 0, 'subcon.recnum', 0, 0, 9999999999, 0, 'RecordNumber'),
 ('sbcnln', 2, 'linnum', 'N', 5, 0, '', 0, 0, 99999, 0, 'LineNumber'),
 ('sbcnln', 3, 'dscrpt', 'C', 50, 0, '', 0, 0, 0, 0, 'Description'),
 ('sbcnln', 4, 'cstcde', 'N', 10, 3, 'cstcde.recnum', 0, 0, 999999.999, 0, 'CostCode'),
 ('sbcnln', 5, 'csttyp', 'N', 1, 0, 'csttyp.recnum', 0, 0, 9, 0, 'CostType'),
 ('sbcnln', 6, 'amount', 'N', 14, 2, '', 0, -1e11, 1e11, 0, 'Amount'),
 ('sbcnln', 7, 'change', 'N', 14, 2, '', 0, -1e11, 1e11, 1, 'Change'),
 ('sbcnln', 8, 'cntrct', 'N', 14, 2, '', 0, -1e11, 1e11, 1, 'Contract'),
 ('sbcnln', 9, 'billed', 'N', 14, 2, '', 0, -1e11, 1e11, 1, 'Billed'),
 ('sbcnln', 10, 'remain', 'N', 14, 2, '', 0, -1e11, 1e11, 1, 'Remaining'),
 ('sbcnln', 11, 'linref', 'C', 32, 0, '', 0, 0, 0, 1, 'LineReference'),
 ('sbcnln', 12, 'gstsbj', 'Y', 1, 0, '', 0, 0, 0, 0, 'GSTSubject'),
 ('sbcnln', 13, 'pstsbj', 'Y', 1, 0, '', 0, 0, 0, 0, 'PSTSubject'),
 ('sbcnln', 14, 'hstsbj', 'Y', 1, 0, '', 0, 0, 0, 0, 'HSTSubject'),
 ('reqprp', 1, 'recnum', 'N', 10, 0, '', 1, 0, 9999999999, 0, 'RecordNumber'),
 ('reqprp', 2, 'dscrpt', 'C', 50, 0, '', 0, 0, 0, 0, 'Description'),
 ('reqprp', 3, 'jobnum', 'N', 10, 0, 'actrec.recnum', 0, 0, 9999999999, 0, 'JobNumber'),
 ('reqprp', 4, 'taxdst', 'N', 4, 0, 'taxdst.recnum', 0, 0, 9999, 0, 'TaxDistrict'),
 ('reqprp', 5, 'subttl', 'N', 14, 2, '', 0, -1e11, 1e11, 0, 'Subtotal'),
 ('reqprp', 6, 'slstax', 'N', 14, 2, '', 0, -1e11, 1e11, 0, 'SalesTax'),
 ('reqprp', 7, 'reqttl', 'N', 14, 2, '', 0, -1e11, 1e11, 1, 'Total'),
 ('rqprln', 1, 'recnum', 'N', 10, 0, 'reqprp.recnum', 0, 0, 9999999999, 0, 'RecordNumber'),
 ('rqprln', 2, 'linnum', 'N', 5, 0, '', 0, 0, 99999, 0, 'LineNumber'),
 ('rqprln', 3, 'dscrpt', 'C', 50, 0, '', 0, 0, 0, 0, 'Description'),
 ('rqprln', 4, 'linqty', 'N', 12, 4, '', 0, -1e9, 1e9, 0, 'Quantity'),
 ('rqprln', 5, 'linprc', 'N', 14, 4, '', 0, -1e10, 1e10, 0, 'Price'),
 ('rqprln', 6, 'extttl', 'N', 14, 2, '', 0, -1e11, 1e11, 1, 'ExtendedTotal'),
 ('rqprln', 7, 'taxabl', 'Y', 1, 0, '', 0, 0, 0, 0, 'Taxable'),
 ('prmchg', 1, 'recnum', 'N', 10, 0, '', 1, 0, 9999999999, 0, 'RecordNumber'),
 ('prmchg', 2, 'dscrpt', 'C', 50, 0, '', 0, 0, 0, 0, 'Description'),
 ('prmchg', 3, 'jobnum', 'N', 10, 0, 'actrec.recnum', 0, 0, 9999999999, 0, 'JobNumber'),
 ('prmchg', 4, 'phsnum', 'N', 5, 0, 'jobphs.phsnum', 0, 0, 99999, 0, 'PhaseNumber'),
 ('prmchg', 5, 'status', 'N', 1, 0, '', 0, 0, 6, 0, 'Status'),
 ('prmchg', 6, 'aprdte', 'D', 10, 0, '', 0, 0, 0, 0, 'ApprovedDate'),
 ('prmchg', 7, 'actper', 'N', 2, 0, '', 0, 0, 13, 0, 'AccountingPeriod'),
 ('prmchg', 8, 'postyr', 'N', 4, 0, '', 0, 0, 9999, 1, 'PostingYear'),
 ('prmchg', 9, 'estamt', 'N', 14, 2, '', 0, -1e11, 1e11, 1, 'EstimatedAmount'),
 ('prmchg', 10, 'estovh', 'N', 14, 2, '', 0, -1e11, 1e11, 1, 'EstimatedOverhead'),
 ('prmchg', 11, 'reqamt', 'N', 14, 2, '', 0, -1e11, 1e11, 1, 'RequestedAmount'),
 ('prmchg', 12, 'reqpft', 'N', 14, 2, '', 0, -1e11, 1e11, 1, 'RequestedProfit'),
 ('prmchg', 13, 'appamt', 'N', 14, 2, '', 0, -1e11, 1e11, 1, 'ApprovedAmount'),
 ('prmchg', 14, 'cstamt', 'N', 14, 2, '', 0, -1e11, 1e11, 1, 'CostAmount'),
 ('prmchg', 15, 'ovhamt', 'N', 14, 2, '', 0, -1e11, 1e11, 1, 'OverheadAmount'),
 ('prmchg', 16, 'pftamt', 'N', 14, 2, '', 0, -1e11, 1e11, 1, 'ProfitAmount'),
 ('prmchg', 17, 'mrgamt', 'N', 14, 2, '', 0, -1e11, 1e11, 1, 'Margin'),
 ('pmcgln', 1, 'recnum', 'N', 10, 0, 'prmchg.recnum', 0, 0, 9999999999, 0, 'RecordNumber'),
 ('pmcgln', 2, 'linnum', 'N', 5, 0, '', 0, 0, 99999, 0, 'LineNumber'),
 ('pmcgln', 3, 'dscrpt', 'C', 50, 0, '', 0, 0, 0, 0, 'Description'),
 ('pmcgln', 4, 'estamt', 'N', 14, 2, '', 0, -1e11, 1e11, 0, 'EstimatedAmount'),
 ('pmcgln', 5, 'ovhmrk', 'N', 6, 2, '', 0, 0, 999.99, 0, 'Overhead'),
 ('pmcgln', 6, 'pftmrk', 'N', 6, 2, '', 0, 0, 999.99, 0, 'Profit'),
 ('pmcgln', 7, 'reqprc', 'N', 14, 2, '', 0, -1e11, 1e11, 1, 'RequestedPrice'),
 ('pmcgln', 8, 'aprprc', 'N', 14, 2, '', 0, -1e11, 1e11, 0, 'ApprovedPrice'),
 ('sbcgln', 1, 'recnum', 'N', 10, 0, 'prmchg.recnum', 0, 0, 9999999999, 0, 'RecordNumber'),
 ('sbcgln', 2, 'linnum', 'N', 5, 0, '', 0, 0, 99999, 0, 'LineNumber'),
 ('sbcgln', 3, 'dscrpt', 'C', 50, 0, '', 0, 0, 0, 0, 'Description'),
 ('sbcgln', 4, 'vndnum', 'N', 10, 0, 'actpay.recnum', 0, 0, 9999999999, 0, 'VendorNumber'),
 ('sbcgln', 5, 'vndctc', 'N', 10, 0, 'subcon.recnum', 0, 0, 9999999999, 0, 'Subcontract'),
 ('sbcgln', 6, 'ctclin', 'N', 5, 0, '', 0, 0, 99999, 0, 'SubcontractLine'),
 ('sbcgln', 7, 'cstcde', 'N', 10, 3, 'cstcde.recnum', 0, 0, 999999.999, 0, 'CostCode'),
 ('sbcgln', 8, 'csttyp', 'N', 1, 0, 'csttyp.recnum', 0, 0, 9, 0, 'CostType'),
 ('sbcgln', 9, 'bdgprc', 'N', 14, 2, '', 0, -1e11, 1e11, 0, 'Amount'),
 ('sbcgln', 10, 'ovhmrk', 'N', 6, 2, '', 0, 0, 999.99, 0, 'Overhead'),
 ('sbcgln', 11, 'chgsts', 'N', 1, 0, '', 0, 0, 9, 0, 'ChangeStatus'),
 ('sbcgln', 12, 'linref', 'C', 32, 0, '', 0, 0, 0, 1, 'LineReference'),
 ('srvinv', 1, 'recnum', 'N', 10, 0, '', 0, 0, 9999999999, 0, 'RecordNumber'),
 ('srvinv', 2, 'ordnum', 'C', 20, 0, '', 0, 0, 0, 0, 'OrderNumber'),
 ('srvinv', 3, 'invnum', 'C', 20, 0, '', 0, 0, 0, 0, 'InvoiceNumber'),
 ('srvinv', 4, 'dscrpt', 'C', 50, 0, '', 0, 0, 0, 0, 'Description'),
 ('srvinv', 5, 'clnnum', 'N', 10, 0, 'reccln.recnum', 1, 0, 9999999999, 0, 'ClientNumber'),
 ('srvinv', 6, 'locnum', 'N', 5, 0, 'srvloc.locnum', 0, 0, 99999, 0, 'LocationNumber'),
 ('srvinv', 7, 'jobnum', 'N', 10, 0, 'actrec.recnum', 0, 0, 9999999999, 0, 'JobNumber'),
 ('srvinv', 8, 'status', 'N', 2, 0, '', 0, 0, 10, 0, 'Status'),
 ('srvinv', 9, 'actper', 'N', 2, 0, '', 0, 0, 13, 0, 'AccountingPeriod'),
 ('srvinv', 10, 'postyr', 'N', 4, 0, '', 0, 0, 9999, 0, 'PostingYear'),
 ('srvinv', 11, 'taxdst', 'N', 4, 0, 'taxdst.recnum', 0, 0, 9999, 0, 'TaxDistrict'),
 ('srvinv', 12, 'exmnum', 'C', 20, 0, '', 0, 0, 0, 0, 'TaxExemptNumber'),
 ('srvinv', 13, 'state_', 'C', 2, 0, '', 0, 0, 0, 0, 'State'),
 ('srvinv', 14, 'taxabl', 'N', 14, 2, '', 0, -1e11, 1e11, 1, 'Taxable'),
 ('srvinv', 15, 'nontax', 'N', 14, 2, '', 0, -1e11, 1e11, 1, 'NonTaxable'),
 ('srvinv', 16, 'slstax', 'N', 14, 2, '', 0, -1e11, 1e11, 1, 'SalesTax'),
 ('srvinv', 17, 'invamt', 'N', 14, 2, '', 0, -1e11, 1e11, 1, 'Amount'),
 ('srvinv', 18, 'invttl', 'N', 14, 2, '', 0, -1e11, 1e11, 1, 'Total'),
 ('srvinv', 19, 'depost', 'N', 14, 2, '', 0, -1e11, 1e11, 0, 'Deposit'),
 ('srvinv', 20, 'dsctkn', 'N', 14, 2, '', 0, -1e11, 1e11, 0, 'DiscountTaken'),
 ('srvinv', 21, 'amtpad', 'N', 14, 2, '', 0, -1e11, 1e11, 0, 'AmountPaid'),
 ('srvinv', 22, 'ttlpad', 'N', 14, 2, '', 0, -1e11, 1e11, 1, 'TotalPaid'),
 ('srvinv', 23, 'invbal', 'N', 14, 2, '', 0, -1e11, 1e11, 1, 'Balance'),
 ('srvinv', 24, 'invnet', 'N', 14, 2, '', 0, -1e11, 1e11, 1, 'NetDue'),
 ('srvinv', 25, 'dscavl', 'N', 14, 2, '', 0, -1e11, 1e11, 1, 'DiscountAvailable'),
 ('srvinv', 26, 'gstrte', 'N', 7, 4, '', 0, 0, 100, 0, 'GSTRate'),
 ('srvinv', 27, 'pstrte', 'N', 7, 4, '', 0, 0, 100, 0, 'PSTRate'),
 ('srvinv', 28, 'hstrte', 'N', 7, 4, '', 0, 0, 100, 0, 'HSTRate'),
 ('srvinv', 29, 'pstcmp', 'N', 1, 0, '', 0, 0, 1, 0, 'PSTCompounded'),
 ('srvinv', 30, 'gstsbj', 'N', 14, 2, '', 0, -1e11, 1e11, 1, 'GSTSubject'),
 ('srvinv', 31, 'pstsbj', 'N', 14, 2, '', 0, -1e11, 1e11, 1, 'PSTSubject'),
 ('srvinv', 32, 'hstsbj', 'N', 14, 2, '', 0, -1e11, 1e11, 1, 'HSTSubject'),
 ('srvinv', 33, 'gstamt', 'N', 14, 2, '', 0, -1e11, 1e11, 1, 'GST'),
 ('srvinv', 34, 'pstamt', 'N', 14, 2, '', 0, -1e11, 1e11, 1, 'PST'),
 ('srvinv', 35, 'hstamt', 'N', 14, 2, '', 0, -1e11, 1e11, 1, 'HST'),
 ('srvlin', 1, 'recnum', 'N', 10, 0, 'srvinv.recnum', 0, 0, 9999999999, 0, 'RecordNumber'),
 ('srvlin', 2, 'linnum', 'N', 5, 0, '', 0, 0, 99999, 0, 'LineNumber'),
 ('srvlin', 3, 'dscrpt', 'C', 50, 0, '', 0, 0, 0, 0, 'Description'),
 ('srvlin', 4, 'clnnum', 'N', 10, 0, '', 0, 0, 9999999999, 1, 'ClientNumber'),
 ('srvlin', 5, 'eqpnum', 'N', 5, 0, 'srveqp.eqpnum', 0, 0, 99999, 0, 'EquipmentNumber'),
 ('srvlin', 6, 'asmnum', 'N', 10, 0, '', 0, 0, 9999999999, 0, 'AssemblyNumber'),
 ('srvlin', 7, 'asmchk', 'C', 1, 0, '', 0, 0, 0, 0, 'KitPart'),
 ('srvlin', 8, 'prtqty', 'N', 12, 4, '', 0, -1e9, 1e9, 0, 'Quantity'),
 ('srvlin', 9, 'prtprc', 'N', 14, 4, '', 0, -1e10, 1e10, 0, 'Price'),
 ('srvlin', 10, 'extqty', 'N', 12, 4, '', 0, -1e9, 1e9, 1, 'ExtendedQuantity'),
 ('srvlin', 11, 'extprc', 'N', 14, 2, '', 0, -1e11, 1e11, 1, 'ExtendedPrice'),
 ('srvlin', 12, 'slstax', 'Y', 1, 0, '', 0, 0, 0, 0, 'Taxable'),
 ('srvlin', 13, 'gstsbj', 'Y', 1, 0, '', 0, 0, 0, 0, 'GSTSubject'),
 ('srvlin', 14, 'pstsbj', 'Y', 1, 0, '', 0, 0, 0, 0, 'PSTSubject'),
 ('srvlin', 15, 'hstsbj', 'Y', 1, 0, '', 0, 0, 0, 0, 'HSTSubject'),
 ('srvlin', 16, 'gstamt', 'N', 14, 2, '', 0, -1e11, 1e11, 1, 'GST'),
 ('srvlin', 17, 'pstamt', 'N', 14, 2, '', 0, -1e11, 1e11, 1, 'PST'),
 ('srvlin', 18, 'hstamt', 'N', 14, 2, '', 0, -1e11, 1e11, 1, 'HST'))
insert into fldprp select v.t, dsc, n, f, y, l, c, r, 0, q, lo, hi, e, x, x, 0, 0, 0 from v join d on d.t = v.t;

-- Custom fields: an object's custom fields are columns of its table named <first four letters>_u, one row
-- per record keyed by the record's _idnum; udfdef describes them (a field-property row each) and usrfld their prompts.
-- Posting periods: lgrprd gives each period of a fiscal year its first and last date.
create table udfdef (tblnam text, fldnme text, fldnum integer, xmltag text, fldtyp text, fldlen integer, flddec integer, lowval numeric, hghval numeric, relfld text, tbldsc text, author text, rptmn1 integer, rptmn2 integer, rptmn3 integer);
alter table usrfld add column usrdsc text;
create table actp_u (_idnum text unique references actpay (_idnum) on delete cascade);
insert into objlib values ('VendorCustomField', 'actp_u', 'Vendor', 'Y', 'Y', 'Y', 'Y', 2, 1, 0);
insert into objkey values ('actp_u', '_idnum', 1, 0);
create table lgrprd (postyr integer, actper integer, begdte date, enddte date);
