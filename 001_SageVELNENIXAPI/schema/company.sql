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

-- Ledger postings
-- Ledger transactions lgrtrn (srcnum: 3 general ledger, 5 A/R invoice, 11 A/P invoice, 12 A/P payment) with their
-- lines lgtnln; job and equipment costs jobcst and eqpcst carry the ledger record (lgrrec) of the transaction that
-- posted them. Attachments: atchmt names the table and record, attdtl the file. A/R invoices acrinv with lines arivln
-- and sales tax detail artxdt; A/R receipts and applied credits acrpmt (the CashReceipt object). A/P invoices acpinv
-- with lines apivln and secondary payees scdpay; A/P payments and applied credits acppmt; payments apipay with the
-- invoices they pay apipyl. vndcrt: vendor certificates (stppay = 1 stops payment once expired). Posting periods that
-- end on or before lgrset.lckdte are locked. lgrded numbers the ledger setup accounts: 1 A/R, 3 inventory, 6 A/P,
-- 8 sales tax, 9 workers compensation deduction, 11 discounts taken, 12 use tax payable, 14 use tax expense.
create table lgrtrn (_idnum text unique, recnum numeric, lgrrec numeric, trnnum text, trndte date, dscrpt text, status numeric, srcnum numeric, actprd numeric, postyr numeric, entdte date, usrnme text, ntetxt text, usrdf1 text, usrdf2 text, pchord text, payee1 text, payee2 text, addrs1 text, addrs2 text, ctynme text, state_ text, zipcde text, vndnum numeric, bnkcat numeric, apinte text);
create table lgtnln (_idnum text, _idref text references lgrtrn (_idnum) on delete cascade, recnum numeric, linnum numeric, dscrpt text, lgract numeric, subact numeric, dbtamt numeric, crdamt numeric, usrdf1 text);
create table jobcst (_idnum text unique, recnum numeric, lgrrec numeric, jobnum numeric, phsnum numeric, cstcde numeric, csttyp numeric, dscrpt text, trnnum text, trndte date, entdte date, actprd numeric, postyr numeric, srcnum numeric, status numeric, bllsts numeric, vndnum numeric, cstamt numeric, blgamt numeric, empnum numeric, paytyp numeric, csthrs numeric, pieces numeric, grswge numeric, wrkord text, usrnme text, ntetxt text);
create table eqpcst (_idnum text unique, recnum numeric, lgrrec numeric, eqpnum numeric, cstcde numeric, csttyp numeric, dscrpt text, trnnum text, trndte date, entdte date, actprd numeric, postyr numeric, srcnum numeric, status numeric, vndnum numeric, cstamt numeric, usrnme text, ntetxt text);
create table atchmt (_idnum text unique, recnum numeric, tblnme text, tblrec numeric, prntbl text, prnrec numeric);
create table attdtl (_idnum text, _idref text references atchmt (_idnum) on delete cascade, recnum numeric, dscrpt text, target text, attusr text, attdte date);
create table acrinv (_idnum text unique, recnum numeric, jobnum numeric, phsnum numeric, invnum text, invdte date, dscrpt text, status numeric, taxdst numeric, refnum text, actper numeric, postyr numeric, lgrrec numeric, subttl numeric, hldamt numeric, hldbll numeric, hldrem numeric, gstsbj numeric, gstamt numeric, pstsbj numeric, pstamt numeric, hstsbj numeric, hstamt numeric, invamt numeric, nontax numeric, taxabl numeric, slstax numeric, invttl numeric, retain numeric, dscavl numeric, dsctkn numeric, amtpad numeric, ttlpad numeric, invbal numeric, invnet numeric, ntetxt text, usrnme text, entdte date);
create table arivln (_idnum text, _idref text references acrinv (_idnum) on delete cascade, recnum numeric, linnum numeric, dscrpt text, prtnum numeric, linqty numeric, linprc numeric, extprc numeric, lgract numeric, subact numeric, taxabl text, hldrte numeric, hldamt numeric, bllamt numeric, gstsbj text, gstamt numeric, pstsbj text, pstamt numeric, hstsbj text, hstamt numeric, usrdf1 text);
create table artxdt (_idnum text, _idref text references acrinv (_idnum) on delete cascade, recnum numeric, taxent numeric, sbjtax numeric, taxrte numeric, taxamt numeric);
create table acrpmt (_idnum text unique, recnum numeric, invrec numeric, chknum text, trndte date, dscrpt text, amount numeric, dsctkn numeric, actper numeric, postyr numeric, lgrrec numeric, usrnme text, entdte date);
create table acpinv (_idnum text unique, recnum numeric, vndnum numeric, invnum text, invdte date, dscrpt text, status numeric, invtyp numeric, jobnum numeric, phsnum numeric, pchord text, ctcnum text, refnum text, actper numeric, postyr numeric, lgrrec numeric, cmpamt numeric, usetax numeric, usettl numeric, usedst numeric, invttl numeric, retain numeric, dscavl numeric, dscdte date, dsctkn numeric, setpay numeric, amtpad numeric, ttlpad numeric, invbal numeric, invnet numeric, ntetxt text, apinte text, usrnme text, entdte date);
create table apivln (_idnum text, _idref text references acpinv (_idnum) on delete cascade, recnum numeric, linnum numeric, prtnum numeric, prtdsc text, linqty numeric, linprc numeric, extttl numeric, actnum numeric, subact numeric, invloc numeric, sernum text, linref text);
create table scdpay (_idnum text, _idref text references acpinv (_idnum) on delete cascade, recnum numeric, linnum numeric, payee text, amount numeric, amtpad numeric, balnce numeric, setpay numeric);
create table acppmt (_idnum text unique, recnum numeric, invrec numeric, chknum text, trndte date, dscrpt text, amount numeric, dsctkn numeric, actper numeric, postyr numeric, lgrrec numeric, usrnme text, entdte date);
create table apipay (_idnum text unique, recnum numeric, vndnum numeric, trnnum text, trndte date, dscrpt text, paymth numeric, actnum numeric, subact numeric, depdte date, actper numeric, postyr numeric, payee1 text, addrs1 text, addrs2 text, ctynme text, state_ text, zipcde text, lgrrec numeric, wrnnte text, usrnme text, entdte date);
create table apipyl (_idnum text, _idref text references apipay (_idnum) on delete cascade, recnum numeric, linnum numeric, invrec numeric, amount numeric, dsctkn numeric);
create table vndcrt (_idnum text, _idref text references actpay (_idnum) on delete cascade, recnum numeric, dscrpt text, jobnum numeric, expdte date, stppay numeric);
alter table lgrset add column lckdte date;
alter table lgrset add column reqcst numeric;
alter table lgrset add column invmth numeric;
alter table lgrset add column invoff numeric;
alter table actpay add column paymth numeric;
alter table actpay add column wrndft numeric;
alter table actpay add column utwarn numeric;
alter table actpay add column dupchk numeric;
alter table actpay add column intrnl numeric;
alter table actrec add column dsccnt numeric;
alter table actrec add column state_ text;
alter table actrec add column catxex numeric;
alter table actrec add column pstexm numeric;
alter table actrec add column pstwip numeric;
alter table jobphs add column retain numeric;
alter table lgract add column shtnme text;
alter table lgract add column csttyp numeric;
alter table lgract add column iscrcd numeric;
alter table eqpmnt add column status numeric;

insert into objlib values
 ('GeneralLedger', 'lgrtrn', '', 'Y', 'N', 'N', 'Y', 1, 5, 0),
 ('GeneralLedgerLine', 'lgtnln', 'GeneralLedger', 'Y', 'N', 'N', 'Y', 1, 5, 0),
 ('GeneralLedgerJobCost', 'jobcst', 'GeneralLedger', 'Y', 'N', 'N', 'Y', 1, 5, 0),
 ('GeneralLedgerEquipmentCost', 'eqpcst', 'GeneralLedger', 'Y', 'N', 'N', 'Y', 1, 5, 0),
 ('GeneralLedgerAttachmentFile', 'atchmt', 'GeneralLedger', 'Y', 'N', 'N', 'Y', 1, 5, 0),
 ('GeneralLedgerAttachment', 'attdtl', 'GeneralLedger', 'Y', 'N', 'N', 'Y', 1, 5, 0),
 ('GeneralLedgerPayroll', 'lgrtrn', '', 'Y', 'N', 'N', 'Y', 1, 6, 0),
 ('GeneralLedgerPayrollLine', 'lgtnln', 'GeneralLedgerPayroll', 'Y', 'N', 'N', 'Y', 1, 6, 0),
 ('GeneralLedgerPayrollJobCost', 'jobcst', 'GeneralLedgerPayroll', 'Y', 'N', 'N', 'Y', 1, 6, 0),
 ('GeneralLedgerPayrollEquipmentCost', 'eqpcst', 'GeneralLedgerPayroll', 'Y', 'N', 'N', 'Y', 1, 6, 0),
 ('ARInvoice', 'acrinv', '', 'Y', 'N', 'N', 'Y', 3, 3, 0),
 ('ARInvoiceLine', 'arivln', 'ARInvoice', 'Y', 'N', 'N', 'Y', 3, 3, 0),
 ('ARInvoiceTaxDetail', 'artxdt', 'ARInvoice', 'N', 'N', 'N', 'Y', 3, 3, 0),
 ('CashReceipt', 'acrpmt', '', 'Y', 'N', 'N', 'Y', 3, 4, 0),
 ('APInvoice', 'acpinv', '', 'Y', 'N', 'N', 'Y', 2, 3, 0),
 ('APInvoiceLine', 'apivln', 'APInvoice', 'Y', 'N', 'N', 'Y', 2, 3, 0),
 ('APInvoiceJobCost', 'jobcst', 'APInvoice', 'Y', 'N', 'N', 'Y', 2, 3, 0),
 ('APInvoiceEquipmentCost', 'eqpcst', 'APInvoice', 'Y', 'N', 'N', 'Y', 2, 3, 0),
 ('APInvoiceSecondaryPayee', 'scdpay', 'APInvoice', 'Y', 'N', 'N', 'Y', 2, 3, 0),
 ('APInvoicePay', 'apipay', '', 'Y', 'N', 'N', 'Y', 2, 4, 0),
 ('APInvoicePayLine', 'apipyl', 'APInvoicePay', 'Y', 'N', 'N', 'Y', 2, 4, 0);
insert into objkey values
 ('lgrtrn', 'recnum', 1, 1), ('lgtnln', 'recnum', 1, 0), ('lgtnln', 'linnum', 2, 1), ('jobcst', 'recnum', 1, 0), ('eqpcst', 'recnum', 1, 0),
 ('atchmt', 'recnum', 1, 0), ('atchmt', 'tblnme', 2, 0), ('atchmt', 'tblrec', 3, 0), ('attdtl', 'recnum', 1, 0),
 ('acrinv', 'recnum', 1, 1), ('arivln', 'recnum', 1, 0), ('arivln', 'linnum', 2, 1), ('artxdt', 'recnum', 1, 0), ('artxdt', 'taxent', 2, 0),
 ('acrpmt', 'recnum', 1, 1), ('acpinv', 'recnum', 1, 1), ('apivln', 'recnum', 1, 0), ('apivln', 'linnum', 2, 1), ('scdpay', 'recnum', 1, 0),
 ('scdpay', 'linnum', 2, 1), ('apipay', 'recnum', 1, 1), ('apipyl', 'recnum', 1, 0), ('apipyl', 'linnum', 2, 1);
-- Field properties, one row a field: table, number, name, type, length, decimals, relation, required, low, high,
-- editing, xml tag, Canadian xml tag when another; the table descriptions come from d.
with d(t, dsc) as (values ('actpay', 'Vendors'), ('actrec', 'Jobs'), ('jobphs', 'Job Phases'),
 ('lgract', 'Ledger Accounts'), ('eqpmnt', 'Equipment'), ('lgrtrn', 'Ledger Transactions'),
 ('lgtnln', 'Ledger Transaction Lines'), ('jobcst', 'Job Costs'), ('eqpcst', 'Equipment Costs'),
 ('atchmt', 'Attachments'), ('attdtl', 'Attachment Files'), ('acrinv', 'A/R Invoices'),
 ('arivln', 'A/R Invoice Lines'), ('artxdt', 'A/R Invoice Tax Detail'), ('acrpmt', 'A/R Payments'),
 ('acpinv', 'A/P Invoices'), ('apivln', 'A/P Invoice Lines'), ('scdpay', 'Secondary Payees'),
 ('apipay', 'A/P Payments'), ('apipyl', 'A/P Payment Lines')),
v(t, n, f, y, l, c, r, q, lo, hi, e, x, k) as (values
 ('actpay', 25, 'paymth', 'N', 1, 0, '', 0, 0, 3, 0, 'PaymentMethod', ''),
 ('actpay', 26, 'wrndft', 'N', 1, 0, '', 0, 0, 6, 0, 'InvoiceMethod', ''),
 ('actpay', 27, 'utwarn', 'N', 1, 0, '', 0, 0, 2, 0, 'UseTaxWarning', ''),
 ('actpay', 28, 'dupchk', 'N', 1, 0, '', 0, 0, 1, 0, 'SkipDuplicateInvoiceCheck', ''),
 ('actpay', 29, 'intrnl', 'N', 1, 0, '', 0, 0, 1, 0, 'Internal', ''),
 ('actrec', 13, 'dsccnt', 'N', 6, 2, '', 0, 0, 100, 0, 'DiscountRate', ''),
 ('actrec', 14, 'state_', 'C', 2, 0, '', 0, 0, 0, 0, 'State', 'Province'),
 ('actrec', 15, 'catxex', 'N', 1, 0, '', 0, 0, 1, 0, 'GSTExempt', ''),
 ('actrec', 16, 'pstexm', 'N', 1, 0, '', 0, 0, 1, 0, 'PSTExempt', ''),
 ('actrec', 17, 'pstwip', 'N', 1, 0, '', 0, 0, 1, 0, 'PostToWIP', ''),
 ('jobphs', 4, 'retain', 'N', 6, 2, '', 0, 0, 100, 0, 'RetentionRate', ''),
 ('lgract', 7, 'shtnme', 'C', 15, 0, '', 0, 0, 0, 0, 'ShortName', ''),
 ('lgract', 8, 'csttyp', 'N', 1, 0, 'csttyp.recnum', 0, 0, 9, 0, 'CostType', ''),
 ('lgract', 9, 'iscrcd', 'N', 1, 0, '', 0, 0, 1, 0, 'CreditCard', ''),
 ('eqpmnt', 6, 'status', 'N', 1, 0, '', 0, 0, 4, 0, 'Status', ''),
 ('lgrtrn', 1, 'recnum', 'N', 10, 0, '', 0, 0, 9999999999, 1, 'RecordNumber', ''),
 ('lgrtrn', 2, 'lgrrec', 'N', 10, 0, '', 0, 0, 9999999999, 1, 'LedgerRecordNumber', ''),
 ('lgrtrn', 3, 'trnnum', 'C', 20, 0, '', 0, 0, 0, 0, 'TransactionNumber', ''),
 ('lgrtrn', 4, 'trndte', 'D', 10, 0, '', 1, 0, 0, 0, 'TransactionDate', ''),
 ('lgrtrn', 5, 'dscrpt', 'C', 50, 0, '', 0, 0, 0, 0, 'Description', ''),
 ('lgrtrn', 6, 'status', 'N', 1, 0, '', 0, 0, 9, 1, 'Status', ''),
 ('lgrtrn', 7, 'srcnum', 'N', 2, 0, '', 0, 0, 99, 1, 'Source', ''),
 ('lgrtrn', 8, 'actprd', 'N', 2, 0, '', 0, 0, 13, 1, 'PostingPeriod', ''),
 ('lgrtrn', 9, 'postyr', 'N', 4, 0, '', 0, 0, 9999, 1, 'PostingYear', ''),
 ('lgrtrn', 10, 'entdte', 'D', 10, 0, '', 0, 0, 0, 1, 'EnteredDate', ''),
 ('lgrtrn', 11, 'usrnme', 'C', 50, 0, '', 0, 0, 0, 1, 'EnteredBy', ''),
 ('lgrtrn', 12, 'ntetxt', 'M', 0, 0, '', 0, 0, 0, 0, 'Notes', ''),
 ('lgrtrn', 13, 'usrdf1', 'C', 50, 0, '', 0, 0, 0, 0, 'UserDefined1', ''),
 ('lgrtrn', 14, 'usrdf2', 'C', 50, 0, '', 0, 0, 0, 0, 'UserDefined2', ''),
 ('lgrtrn', 15, 'pchord', 'C', 20, 0, '', 0, 0, 0, 0, 'PurchaseOrderNumber', ''),
 ('lgrtrn', 16, 'payee1', 'C', 50, 0, '', 0, 0, 0, 0, 'Payee', ''),
 ('lgrtrn', 17, 'payee2', 'C', 50, 0, '', 0, 0, 0, 0, 'Payee2', ''),
 ('lgrtrn', 18, 'addrs1', 'C', 50, 0, '', 0, 0, 0, 0, 'Address1', ''),
 ('lgrtrn', 19, 'addrs2', 'C', 50, 0, '', 0, 0, 0, 0, 'Address2', ''),
 ('lgrtrn', 20, 'ctynme', 'C', 50, 0, '', 0, 0, 0, 0, 'City', ''),
 ('lgrtrn', 21, 'state_', 'C', 2, 0, '', 0, 0, 0, 0, 'State', 'Province'),
 ('lgrtrn', 22, 'zipcde', 'C', 10, 0, '', 0, 0, 0, 0, 'ZipCode', 'PostalCode'),
 ('lgrtrn', 23, 'vndnum', 'N', 10, 0, 'actpay.recnum', 0, 0, 9999999999, 0, 'VendorNumber', ''),
 ('lgrtrn', 24, 'bnkcat', 'N', 2, 0, '', 0, 0, 99, 0, 'BankCategory', ''),
 ('lgrtrn', 25, 'apinte', 'M', 0, 0, '', 0, 0, 0, 0, 'Warnings', ''),
 ('lgtnln', 1, 'recnum', 'N', 10, 0, '', 0, 0, 9999999999, 0, 'RecordNumber', ''),
 ('lgtnln', 2, 'linnum', 'N', 5, 0, '', 0, 0, 99999, 0, 'LineNumber', ''),
 ('lgtnln', 3, 'dscrpt', 'C', 50, 0, '', 0, 0, 0, 0, 'Description', ''),
 ('lgtnln', 4, 'lgract', 'N', 7, 0, 'lgract.recnum', 1, 0, 9999999, 0, 'AccountNumber', ''),
 ('lgtnln', 5, 'subact', 'N', 10, 0, 'lgrsub.recnum', 0, 0, 9999999999, 0, 'SubaccountNumber', ''),
 ('lgtnln', 6, 'dbtamt', 'N', 14, 2, '', 0, -99999999999.99, 99999999999.99, 0, 'DebitAmount', ''),
 ('lgtnln', 7, 'crdamt', 'N', 14, 2, '', 0, -99999999999.99, 99999999999.99, 0, 'CreditAmount', ''),
 ('lgtnln', 8, 'usrdf1', 'C', 50, 0, '', 0, 0, 0, 0, 'UserDefined1', ''),
 ('jobcst', 1, 'recnum', 'N', 10, 0, '', 0, 0, 9999999999, 0, 'RecordNumber', ''),
 ('jobcst', 2, 'lgrrec', 'N', 10, 0, '', 0, 0, 9999999999, 1, 'LedgerRecordNumber', ''),
 ('jobcst', 3, 'jobnum', 'N', 10, 0, 'actrec.recnum', 1, 0, 9999999999, 0, 'JobNumber', ''),
 ('jobcst', 4, 'phsnum', 'N', 5, 0, 'jobphs.phsnum', 0, 0, 99999, 0, 'PhaseNumber', ''),
 ('jobcst', 5, 'cstcde', 'N', 10, 3, 'cstcde.recnum', 0, 0, 999999.999, 0, 'CostCode', ''),
 ('jobcst', 6, 'csttyp', 'N', 1, 0, 'csttyp.recnum', 0, 0, 9, 0, 'CostType', ''),
 ('jobcst', 7, 'dscrpt', 'C', 50, 0, '', 0, 0, 0, 0, 'Description', ''),
 ('jobcst', 8, 'trnnum', 'C', 20, 0, '', 0, 0, 0, 0, 'TransactionNumber', ''),
 ('jobcst', 9, 'trndte', 'D', 10, 0, '', 0, 0, 0, 0, 'TransactionDate', ''),
 ('jobcst', 10, 'entdte', 'D', 10, 0, '', 0, 0, 0, 1, 'EnteredDate', ''),
 ('jobcst', 11, 'actprd', 'N', 2, 0, '', 0, 0, 13, 1, 'PostingPeriod', ''),
 ('jobcst', 12, 'postyr', 'N', 4, 0, '', 0, 0, 9999, 1, 'PostingYear', ''),
 ('jobcst', 13, 'srcnum', 'N', 2, 0, '', 0, 0, 99, 1, 'Source', ''),
 ('jobcst', 14, 'status', 'N', 1, 0, '', 0, 0, 9, 1, 'Status', ''),
 ('jobcst', 15, 'bllsts', 'N', 1, 0, '', 0, 0, 9, 1, 'BillingStatus', ''),
 ('jobcst', 16, 'vndnum', 'N', 10, 0, '', 0, 0, 9999999999, 1, 'VendorNumber', ''),
 ('jobcst', 17, 'cstamt', 'N', 14, 2, '', 0, -99999999999.99, 99999999999.99, 0, 'CostAmount', ''),
 ('jobcst', 18, 'blgamt', 'N', 14, 2, '', 0, -99999999999.99, 99999999999.99, 1, 'BillingAmount', ''),
 ('jobcst', 19, 'empnum', 'N', 10, 0, 'employ.recnum', 0, 0, 9999999999, 0, 'EmployeeNumber', ''),
 ('jobcst', 20, 'paytyp', 'N', 4, 0, 'paytyp.recnum', 0, 0, 9999, 0, 'PayType', ''),
 ('jobcst', 21, 'csthrs', 'N', 9, 2, '', 0, -999999.99, 999999.99, 0, 'Hours', ''),
 ('jobcst', 22, 'pieces', 'N', 9, 2, '', 0, -999999.99, 999999.99, 0, 'Pieces', ''),
 ('jobcst', 23, 'grswge', 'N', 14, 2, '', 0, -99999999999.99, 99999999999.99, 0, 'GrossWage', ''),
 ('jobcst', 24, 'wrkord', 'C', 20, 0, '', 0, 0, 0, 0, 'WorkOrderNumber', ''),
 ('jobcst', 25, 'usrnme', 'C', 50, 0, '', 0, 0, 0, 1, 'EnteredBy', ''),
 ('jobcst', 26, 'ntetxt', 'M', 0, 0, '', 0, 0, 0, 0, 'Notes', ''),
 ('eqpcst', 1, 'recnum', 'N', 10, 0, '', 0, 0, 9999999999, 0, 'RecordNumber', ''),
 ('eqpcst', 2, 'lgrrec', 'N', 10, 0, '', 0, 0, 9999999999, 1, 'LedgerRecordNumber', ''),
 ('eqpcst', 3, 'eqpnum', 'N', 10, 0, 'eqpmnt.recnum', 1, 0, 9999999999, 0, 'EquipmentNumber', ''),
 ('eqpcst', 4, 'cstcde', 'N', 10, 3, 'cstcde.recnum', 0, 0, 999999.999, 0, 'CostCode', ''),
 ('eqpcst', 5, 'csttyp', 'N', 1, 0, 'csttyp.recnum', 0, 0, 9, 0, 'CostType', ''),
 ('eqpcst', 6, 'dscrpt', 'C', 50, 0, '', 0, 0, 0, 0, 'Description', ''),
 ('eqpcst', 7, 'trnnum', 'C', 20, 0, '', 0, 0, 0, 0, 'TransactionNumber', ''),
 ('eqpcst', 8, 'trndte', 'D', 10, 0, '', 0, 0, 0, 0, 'TransactionDate', ''),
 ('eqpcst', 9, 'entdte', 'D', 10, 0, '', 0, 0, 0, 1, 'EnteredDate', ''),
 ('eqpcst', 10, 'actprd', 'N', 2, 0, '', 0, 0, 13, 1, 'PostingPeriod', ''),
 ('eqpcst', 11, 'postyr', 'N', 4, 0, '', 0, 0, 9999, 1, 'PostingYear', ''),
 ('eqpcst', 12, 'srcnum', 'N', 2, 0, '', 0, 0, 99, 1, 'Source', ''),
 ('eqpcst', 13, 'status', 'N', 1, 0, '', 0, 0, 9, 1, 'Status', ''),
 ('eqpcst', 14, 'vndnum', 'N', 10, 0, '', 0, 0, 9999999999, 1, 'VendorNumber', ''),
 ('eqpcst', 15, 'cstamt', 'N', 14, 2, '', 0, -99999999999.99, 99999999999.99, 0, 'CostAmount', ''),
 ('eqpcst', 16, 'usrnme', 'C', 50, 0, '', 0, 0, 0, 1, 'EnteredBy', ''),
 ('eqpcst', 17, 'ntetxt', 'M', 0, 0, '', 0, 0, 0, 0, 'Notes', ''),
 ('atchmt', 1, 'recnum', 'N', 10, 0, '', 0, 0, 9999999999, 0, 'AttachmentNumber', ''),
 ('atchmt', 2, 'tblnme', 'C', 8, 0, '', 0, 0, 0, 0, 'TableName', ''),
 ('atchmt', 3, 'tblrec', 'N', 10, 0, '', 0, 0, 9999999999, 0, 'TableRecordNumber', ''),
 ('atchmt', 4, 'prntbl', 'C', 8, 0, '', 0, 0, 0, 0, 'ParentTableName', ''),
 ('atchmt', 5, 'prnrec', 'N', 10, 0, '', 0, 0, 9999999999, 0, 'ParentRecordNumber', ''),
 ('attdtl', 1, 'recnum', 'N', 10, 0, '', 0, 0, 9999999999, 0, 'AttachmentNumber', ''),
 ('attdtl', 2, 'dscrpt', 'C', 50, 0, '', 0, 0, 0, 0, 'Description', ''),
 ('attdtl', 3, 'target', 'C', 255, 0, '', 1, 0, 0, 0, 'Target', ''),
 ('attdtl', 4, 'attusr', 'C', 50, 0, '', 0, 0, 0, 1, 'AttachedBy', ''),
 ('attdtl', 5, 'attdte', 'D', 10, 0, '', 0, 0, 0, 1, 'AttachedDate', ''),
 ('acrinv', 1, 'recnum', 'N', 10, 0, '', 0, 0, 9999999999, 0, 'RecordNumber', ''),
 ('acrinv', 2, 'jobnum', 'N', 10, 0, 'actrec.recnum', 1, 0, 9999999999, 0, 'JobNumber', ''),
 ('acrinv', 3, 'phsnum', 'N', 5, 0, 'jobphs.phsnum', 0, 0, 99999, 0, 'PhaseNumber', ''),
 ('acrinv', 4, 'invnum', 'C', 20, 0, '', 1, 0, 0, 0, 'InvoiceNumber', ''),
 ('acrinv', 5, 'invdte', 'D', 10, 0, '', 1, 0, 0, 0, 'InvoiceDate', ''),
 ('acrinv', 6, 'dscrpt', 'C', 50, 0, '', 0, 0, 0, 0, 'Description', ''),
 ('acrinv', 7, 'status', 'N', 1, 0, '', 1, 0, 5, 0, 'Status', ''),
 ('acrinv', 8, 'taxdst', 'N', 4, 0, 'taxdst.recnum', 0, 0, 9999, 0, 'TaxDistrict', ''),
 ('acrinv', 9, 'refnum', 'C', 20, 0, '', 0, 0, 0, 0, 'ReferenceInvoiceNumber', ''),
 ('acrinv', 10, 'actper', 'N', 2, 0, '', 0, 0, 13, 1, 'PostingPeriod', ''),
 ('acrinv', 11, 'postyr', 'N', 4, 0, '', 0, 0, 9999, 1, 'PostingYear', ''),
 ('acrinv', 12, 'lgrrec', 'N', 10, 0, '', 0, 0, 9999999999, 1, 'LedgerRecordNumber', ''),
 ('acrinv', 13, 'subttl', 'N', 14, 2, '', 0, -99999999999.99, 99999999999.99, 1, 'Subtotal', ''),
 ('acrinv', 14, 'hldamt', 'N', 14, 2, '', 0, -99999999999.99, 99999999999.99, 1, 'HoldbackAmount', ''),
 ('acrinv', 15, 'hldbll', 'N', 14, 2, '', 0, -99999999999.99, 99999999999.99, 1, 'HoldbackBilled', ''),
 ('acrinv', 16, 'hldrem', 'N', 14, 2, '', 0, -99999999999.99, 99999999999.99, 1, 'HoldbackRemaining', ''),
 ('acrinv', 17, 'gstsbj', 'N', 14, 2, '', 0, -99999999999.99, 99999999999.99, 1, 'GSTSubject', ''),
 ('acrinv', 18, 'gstamt', 'N', 14, 2, '', 0, -99999999999.99, 99999999999.99, 1, 'GSTAmount', ''),
 ('acrinv', 19, 'pstsbj', 'N', 14, 2, '', 0, -99999999999.99, 99999999999.99, 1, 'PSTSubject', ''),
 ('acrinv', 20, 'pstamt', 'N', 14, 2, '', 0, -99999999999.99, 99999999999.99, 1, 'PSTAmount', ''),
 ('acrinv', 21, 'hstsbj', 'N', 14, 2, '', 0, -99999999999.99, 99999999999.99, 1, 'HSTSubject', ''),
 ('acrinv', 22, 'hstamt', 'N', 14, 2, '', 0, -99999999999.99, 99999999999.99, 1, 'HSTAmount', ''),
 ('acrinv', 23, 'invamt', 'N', 14, 2, '', 0, -99999999999.99, 99999999999.99, 1, 'InvoiceAmount', ''),
 ('acrinv', 24, 'nontax', 'N', 14, 2, '', 0, -99999999999.99, 99999999999.99, 1, 'NonTaxable', ''),
 ('acrinv', 25, 'taxabl', 'N', 14, 2, '', 0, -99999999999.99, 99999999999.99, 1, 'Taxable', ''),
 ('acrinv', 26, 'slstax', 'N', 14, 2, '', 0, -99999999999.99, 99999999999.99, 1, 'SalesTax', ''),
 ('acrinv', 27, 'invttl', 'N', 14, 2, '', 0, -99999999999.99, 99999999999.99, 1, 'InvoiceTotal', ''),
 ('acrinv', 28, 'retain', 'N', 14, 2, '', 0, -99999999999.99, 99999999999.99, 0, 'Retention', ''),
 ('acrinv', 29, 'dscavl', 'N', 14, 2, '', 0, -99999999999.99, 99999999999.99, 0, 'DiscountAvailable', ''),
 ('acrinv', 30, 'dsctkn', 'N', 14, 2, '', 0, -99999999999.99, 99999999999.99, 1, 'DiscountTaken', ''),
 ('acrinv', 31, 'amtpad', 'N', 14, 2, '', 0, -99999999999.99, 99999999999.99, 1, 'AmountPaid', ''),
 ('acrinv', 32, 'ttlpad', 'N', 14, 2, '', 0, -99999999999.99, 99999999999.99, 1, 'TotalPaid', ''),
 ('acrinv', 33, 'invbal', 'N', 14, 2, '', 0, -99999999999.99, 99999999999.99, 1, 'InvoiceBalance', ''),
 ('acrinv', 34, 'invnet', 'N', 14, 2, '', 0, -99999999999.99, 99999999999.99, 1, 'InvoiceNet', ''),
 ('acrinv', 35, 'ntetxt', 'M', 0, 0, '', 0, 0, 0, 0, 'Notes', ''),
 ('acrinv', 36, 'usrnme', 'C', 50, 0, '', 0, 0, 0, 1, 'EnteredBy', ''),
 ('acrinv', 37, 'entdte', 'D', 10, 0, '', 0, 0, 0, 1, 'EnteredDate', ''),
 ('arivln', 1, 'recnum', 'N', 10, 0, '', 0, 0, 9999999999, 0, 'RecordNumber', ''),
 ('arivln', 2, 'linnum', 'N', 5, 0, '', 0, 0, 99999, 0, 'LineNumber', ''),
 ('arivln', 3, 'dscrpt', 'C', 50, 0, '', 0, 0, 0, 0, 'Description', ''),
 ('arivln', 4, 'prtnum', 'N', 10, 0, '', 0, 0, 9999999999, 0, 'PartNumber', ''),
 ('arivln', 5, 'linqty', 'N', 12, 4, '', 0, -9999999.9999, 9999999.9999, 0, 'Quantity', ''),
 ('arivln', 6, 'linprc', 'N', 14, 4, '', 0, -999999999.9999, 999999999.9999, 0, 'Price', ''),
 ('arivln', 7, 'extprc', 'N', 14, 2, '', 0, -99999999999.99, 99999999999.99, 1, 'ExtendedPrice', ''),
 ('arivln', 8, 'lgract', 'N', 7, 0, 'lgract.recnum', 1, 0, 9999999, 0, 'AccountNumber', ''),
 ('arivln', 9, 'subact', 'N', 10, 0, 'lgrsub.recnum', 0, 0, 9999999999, 0, 'SubaccountNumber', ''),
 ('arivln', 10, 'taxabl', 'Y', 1, 0, '', 0, 0, 0, 0, 'Taxable', ''),
 ('arivln', 11, 'hldrte', 'N', 6, 2, '', 0, 0, 100, 0, 'HoldbackRate', ''),
 ('arivln', 12, 'hldamt', 'N', 14, 2, '', 0, -99999999999.99, 99999999999.99, 0, 'HoldbackAmount', ''),
 ('arivln', 13, 'bllamt', 'N', 14, 2, '', 0, -99999999999.99, 99999999999.99, 1, 'BilledAmount', ''),
 ('arivln', 14, 'gstsbj', 'Y', 1, 0, '', 0, 0, 0, 0, 'GSTSubject', ''),
 ('arivln', 15, 'gstamt', 'N', 14, 4, '', 0, -999999999.9999, 999999999.9999, 0, 'GSTAmount', ''),
 ('arivln', 16, 'pstsbj', 'Y', 1, 0, '', 0, 0, 0, 0, 'PSTSubject', ''),
 ('arivln', 17, 'pstamt', 'N', 14, 4, '', 0, -999999999.9999, 999999999.9999, 0, 'PSTAmount', ''),
 ('arivln', 18, 'hstsbj', 'Y', 1, 0, '', 0, 0, 0, 0, 'HSTSubject', ''),
 ('arivln', 19, 'hstamt', 'N', 14, 4, '', 0, -999999999.9999, 999999999.9999, 0, 'HSTAmount', ''),
 ('arivln', 20, 'usrdf1', 'C', 50, 0, '', 0, 0, 0, 0, 'UserDefined1', ''),
 ('artxdt', 1, 'recnum', 'N', 10, 0, '', 0, 0, 9999999999, 0, 'RecordNumber', ''),
 ('artxdt', 2, 'taxent', 'N', 4, 0, '', 0, 0, 9999, 1, 'TaxEntity', ''),
 ('artxdt', 3, 'sbjtax', 'N', 14, 2, '', 0, -99999999999.99, 99999999999.99, 1, 'SubjectToTax', ''),
 ('artxdt', 4, 'taxrte', 'N', 7, 4, '', 0, 0, 100, 1, 'TaxRate', ''),
 ('artxdt', 5, 'taxamt', 'N', 14, 2, '', 0, -99999999999.99, 99999999999.99, 1, 'TaxAmount', ''),
 ('acrpmt', 1, 'recnum', 'N', 10, 0, '', 0, 0, 9999999999, 0, 'RecordNumber', ''),
 ('acrpmt', 2, 'invrec', 'N', 10, 0, 'acrinv.recnum', 1, 0, 9999999999, 0, 'InvoiceRecordNumber', ''),
 ('acrpmt', 3, 'chknum', 'C', 20, 0, '', 0, 0, 0, 0, 'CheckNumber', 'ChequeNumber'),
 ('acrpmt', 4, 'trndte', 'D', 10, 0, '', 1, 0, 0, 0, 'ReceiptDate', ''),
 ('acrpmt', 5, 'dscrpt', 'C', 50, 0, '', 0, 0, 0, 0, 'Description', ''),
 ('acrpmt', 6, 'amount', 'N', 14, 2, '', 0, -99999999999.99, 99999999999.99, 0, 'Amount', ''),
 ('acrpmt', 7, 'dsctkn', 'N', 14, 2, '', 0, -99999999999.99, 99999999999.99, 0, 'DiscountTaken', ''),
 ('acrpmt', 8, 'actper', 'N', 2, 0, '', 0, 0, 13, 0, 'PostingPeriod', ''),
 ('acrpmt', 9, 'postyr', 'N', 4, 0, '', 0, 0, 9999, 0, 'PostingYear', ''),
 ('acrpmt', 10, 'lgrrec', 'N', 10, 0, '', 0, 0, 9999999999, 1, 'LedgerRecordNumber', ''),
 ('acrpmt', 11, 'usrnme', 'C', 50, 0, '', 0, 0, 0, 1, 'EnteredBy', ''),
 ('acrpmt', 12, 'entdte', 'D', 10, 0, '', 0, 0, 0, 1, 'EnteredDate', ''),
 ('acpinv', 1, 'recnum', 'N', 10, 0, '', 0, 0, 9999999999, 0, 'RecordNumber', ''),
 ('acpinv', 2, 'vndnum', 'N', 10, 0, 'actpay.recnum', 1, 0, 9999999999, 0, 'VendorNumber', ''),
 ('acpinv', 3, 'invnum', 'C', 20, 0, '', 1, 0, 0, 0, 'InvoiceNumber', ''),
 ('acpinv', 4, 'invdte', 'D', 10, 0, '', 1, 0, 0, 0, 'InvoiceDate', ''),
 ('acpinv', 5, 'dscrpt', 'C', 50, 0, '', 0, 0, 0, 0, 'Description', ''),
 ('acpinv', 6, 'status', 'N', 1, 0, '', 1, 0, 6, 0, 'Status', ''),
 ('acpinv', 7, 'invtyp', 'N', 1, 0, '', 0, 0, 9, 0, 'InvoiceType', ''),
 ('acpinv', 8, 'jobnum', 'N', 10, 0, 'actrec.recnum', 0, 0, 9999999999, 0, 'JobNumber', ''),
 ('acpinv', 9, 'phsnum', 'N', 5, 0, 'jobphs.phsnum', 0, 0, 99999, 0, 'PhaseNumber', ''),
 ('acpinv', 10, 'pchord', 'C', 20, 0, '', 0, 0, 0, 0, 'PurchaseOrderNumber', ''),
 ('acpinv', 11, 'ctcnum', 'C', 20, 0, '', 0, 0, 0, 0, 'SubcontractNumber', ''),
 ('acpinv', 12, 'refnum', 'C', 20, 0, '', 0, 0, 0, 0, 'ReferenceInvoiceNumber', ''),
 ('acpinv', 13, 'actper', 'N', 2, 0, '', 0, 0, 13, 1, 'PostingPeriod', ''),
 ('acpinv', 14, 'postyr', 'N', 4, 0, '', 0, 0, 9999, 1, 'PostingYear', ''),
 ('acpinv', 15, 'lgrrec', 'N', 10, 0, '', 0, 0, 9999999999, 1, 'LedgerRecordNumber', ''),
 ('acpinv', 16, 'cmpamt', 'N', 14, 2, '', 0, -99999999999.99, 99999999999.99, 1, 'WorkersCompDeduction', ''),
 ('acpinv', 17, 'usetax', 'N', 7, 4, '', 0, 0, 100, 1, 'UseTaxRate', ''),
 ('acpinv', 18, 'usettl', 'N', 14, 2, '', 0, -99999999999.99, 99999999999.99, 0, 'UseTaxAmount', ''),
 ('acpinv', 19, 'usedst', 'N', 4, 0, 'taxdst.recnum', 0, 0, 9999, 0, 'UseTaxDistrict', ''),
 ('acpinv', 20, 'invttl', 'N', 14, 2, '', 0, -99999999999.99, 99999999999.99, 0, 'InvoiceTotal', ''),
 ('acpinv', 21, 'retain', 'N', 14, 2, '', 0, -99999999999.99, 99999999999.99, 0, 'Retention', ''),
 ('acpinv', 22, 'dscavl', 'N', 14, 2, '', 0, -99999999999.99, 99999999999.99, 0, 'DiscountAvailable', ''),
 ('acpinv', 23, 'dscdte', 'D', 10, 0, '', 0, 0, 0, 0, 'DiscountDate', ''),
 ('acpinv', 24, 'dsctkn', 'N', 14, 2, '', 0, -99999999999.99, 99999999999.99, 1, 'DiscountTaken', ''),
 ('acpinv', 25, 'setpay', 'N', 14, 2, '', 0, -99999999999.99, 99999999999.99, 0, 'AmountToPay', ''),
 ('acpinv', 26, 'amtpad', 'N', 14, 2, '', 0, -99999999999.99, 99999999999.99, 1, 'AmountPaid', ''),
 ('acpinv', 27, 'ttlpad', 'N', 14, 2, '', 0, -99999999999.99, 99999999999.99, 1, 'TotalPaid', ''),
 ('acpinv', 28, 'invbal', 'N', 14, 2, '', 0, -99999999999.99, 99999999999.99, 0, 'InvoiceBalance', ''),
 ('acpinv', 29, 'invnet', 'N', 14, 2, '', 0, -99999999999.99, 99999999999.99, 0, 'InvoiceNet', ''),
 ('acpinv', 30, 'ntetxt', 'M', 0, 0, '', 0, 0, 0, 0, 'Notes', ''),
 ('acpinv', 31, 'apinte', 'M', 0, 0, '', 0, 0, 0, 0, 'Warnings', ''),
 ('acpinv', 32, 'usrnme', 'C', 50, 0, '', 0, 0, 0, 1, 'EnteredBy', ''),
 ('acpinv', 33, 'entdte', 'D', 10, 0, '', 0, 0, 0, 1, 'EnteredDate', ''),
 ('apivln', 1, 'recnum', 'N', 10, 0, '', 0, 0, 9999999999, 0, 'RecordNumber', ''),
 ('apivln', 2, 'linnum', 'N', 5, 0, '', 0, 0, 99999, 0, 'LineNumber', ''),
 ('apivln', 3, 'prtnum', 'N', 10, 0, '', 0, 0, 9999999999, 0, 'PartNumber', ''),
 ('apivln', 4, 'prtdsc', 'C', 50, 0, '', 0, 0, 0, 0, 'Description', ''),
 ('apivln', 5, 'linqty', 'N', 12, 4, '', 0, -9999999.9999, 9999999.9999, 0, 'Quantity', ''),
 ('apivln', 6, 'linprc', 'N', 14, 4, '', 0, -999999999.9999, 999999999.9999, 0, 'Price', ''),
 ('apivln', 7, 'extttl', 'N', 14, 2, '', 0, -99999999999.99, 99999999999.99, 1, 'ExtendedTotal', ''),
 ('apivln', 8, 'actnum', 'N', 7, 0, 'lgract.recnum', 1, 0, 9999999, 0, 'AccountNumber', ''),
 ('apivln', 9, 'subact', 'N', 10, 0, 'lgrsub.recnum', 0, 0, 9999999999, 0, 'SubaccountNumber', ''),
 ('apivln', 10, 'invloc', 'N', 4, 0, '', 0, 0, 9999, 0, 'InventoryLocation', ''),
 ('apivln', 11, 'sernum', 'C', 30, 0, '', 0, 0, 0, 0, 'SerialNumber', ''),
 ('apivln', 12, 'linref', 'C', 36, 0, '', 0, 0, 0, 1, 'SubcontractLineReference', ''),
 ('scdpay', 1, 'recnum', 'N', 10, 0, '', 0, 0, 9999999999, 0, 'RecordNumber', ''),
 ('scdpay', 2, 'linnum', 'N', 5, 0, '', 0, 0, 99999, 0, 'LineNumber', ''),
 ('scdpay', 3, 'payee', 'C', 50, 0, '', 0, 0, 0, 0, 'Payee', ''),
 ('scdpay', 4, 'amount', 'N', 14, 2, '', 0, -99999999999.99, 99999999999.99, 0, 'Amount', ''),
 ('scdpay', 5, 'amtpad', 'N', 14, 2, '', 0, -99999999999.99, 99999999999.99, 1, 'AmountPaid', ''),
 ('scdpay', 6, 'balnce', 'N', 14, 2, '', 0, -99999999999.99, 99999999999.99, 0, 'Balance', ''),
 ('scdpay', 7, 'setpay', 'N', 14, 2, '', 0, -99999999999.99, 99999999999.99, 0, 'AmountToPay', ''),
 ('apipay', 1, 'recnum', 'N', 10, 0, '', 0, 0, 9999999999, 0, 'RecordNumber', ''),
 ('apipay', 2, 'vndnum', 'N', 10, 0, 'actpay.recnum', 1, 0, 9999999999, 0, 'VendorNumber', ''),
 ('apipay', 3, 'trnnum', 'C', 20, 0, '', 0, 0, 0, 0, 'CheckNumber', 'ChequeNumber'),
 ('apipay', 4, 'trndte', 'D', 10, 0, '', 1, 0, 0, 0, 'PaymentDate', ''),
 ('apipay', 5, 'dscrpt', 'C', 50, 0, '', 0, 0, 0, 0, 'Description', ''),
 ('apipay', 6, 'paymth', 'N', 1, 0, '', 0, 0, 3, 0, 'PaymentMethod', ''),
 ('apipay', 7, 'actnum', 'N', 7, 0, 'lgract.recnum', 1, 0, 9999999, 0, 'AccountNumber', ''),
 ('apipay', 8, 'subact', 'N', 10, 0, 'lgrsub.recnum', 0, 0, 9999999999, 0, 'SubaccountNumber', ''),
 ('apipay', 9, 'depdte', 'D', 10, 0, '', 0, 0, 0, 0, 'DepositDate', ''),
 ('apipay', 10, 'actper', 'N', 2, 0, '', 0, 0, 13, 0, 'PostingPeriod', ''),
 ('apipay', 11, 'postyr', 'N', 4, 0, '', 0, 0, 9999, 0, 'PostingYear', ''),
 ('apipay', 12, 'payee1', 'C', 50, 0, '', 0, 0, 0, 0, 'Payee', ''),
 ('apipay', 13, 'addrs1', 'C', 50, 0, '', 0, 0, 0, 0, 'Address1', ''),
 ('apipay', 14, 'addrs2', 'C', 50, 0, '', 0, 0, 0, 0, 'Address2', ''),
 ('apipay', 15, 'ctynme', 'C', 50, 0, '', 0, 0, 0, 0, 'City', ''),
 ('apipay', 16, 'state_', 'C', 2, 0, '', 0, 0, 0, 0, 'State', 'Province'),
 ('apipay', 17, 'zipcde', 'C', 10, 0, '', 0, 0, 0, 0, 'ZipCode', 'PostalCode'),
 ('apipay', 18, 'lgrrec', 'N', 10, 0, '', 0, 0, 9999999999, 1, 'LedgerRecordNumber', ''),
 ('apipay', 19, 'wrnnte', 'M', 0, 0, '', 0, 0, 0, 0, 'Warnings', ''),
 ('apipay', 20, 'usrnme', 'C', 50, 0, '', 0, 0, 0, 1, 'EnteredBy', ''),
 ('apipay', 21, 'entdte', 'D', 10, 0, '', 0, 0, 0, 1, 'EnteredDate', ''),
 ('apipyl', 1, 'recnum', 'N', 10, 0, '', 0, 0, 9999999999, 0, 'RecordNumber', ''),
 ('apipyl', 2, 'linnum', 'N', 5, 0, '', 0, 0, 99999, 0, 'LineNumber', ''),
 ('apipyl', 3, 'invrec', 'N', 10, 0, 'acpinv.recnum', 1, 0, 9999999999, 0, 'InvoiceRecordNumber', ''),
 ('apipyl', 4, 'amount', 'N', 14, 2, '', 0, -99999999999.99, 99999999999.99, 0, 'Amount', ''),
 ('apipyl', 5, 'dsctkn', 'N', 14, 2, '', 0, -99999999999.99, 99999999999.99, 0, 'DiscountTaken', ''))
insert into fldprp select v.t, dsc, n, f, y, l, c, r, 0, q, lo, hi, e, x, case k when '' then x else k end, 0, 0, 0 from v join d on d.t = v.t;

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
-- 1 warning, 2 error; toltyp 1 any overage, 2 amount, 3 percent, 4 the lesser of the percent and tolmax. Parts,
-- budgets, job costs and A/P invoices belong to other objects, and daily payroll reads srvinv too: each is made here
-- only where it is not made first, with the fields these read, and given the columns these add.
create table pchord (_idnum text unique, recnum numeric, ordnum text, dscrpt text, vndnum numeric, jobnum numeric, phsnum numeric, status numeric, issdat date, issbch numeric, taxdst numeric, rcvdte numeric, currnt numeric, cancel numeric, pchbal numeric, subttl numeric, slstax numeric, pchttl numeric, gstamt numeric, pstamt numeric, hstamt numeric, expcst numeric);
create table pcorln (_idnum text, _idref text references pchord (_idnum) on delete cascade, recnum numeric, linnum numeric, prtnum numeric, prtdsc text, linqty numeric, linprc numeric, extttl numeric, rcvdte numeric, currnt numeric, cancel numeric, cstcde numeric, csttyp numeric, lgract numeric, invloc numeric, taxabl text, gstsbj text, pstsbj text, hstsbj text);
create table subcon (_idnum text unique, recnum numeric, ctcnum text, dscrpt text, vndnum numeric, jobnum numeric, phsnum numeric, status numeric, rtnrte numeric, paysts numeric, cntttl numeric, chgttl numeric, ctcttl numeric, invttl numeric, balttl numeric, gstamt numeric, pstamt numeric, hstamt numeric);
create table sbcnln (_idnum text, _idref text references subcon (_idnum) on delete cascade, recnum numeric, linnum numeric, dscrpt text, cstcde numeric, csttyp numeric, amount numeric, change numeric, cntrct numeric, billed numeric, remain numeric, linref text, gstsbj text, pstsbj text, hstsbj text);
create table reqprp (_idnum text unique, recnum numeric, dscrpt text, jobnum numeric, taxdst numeric, subttl numeric, slstax numeric, reqttl numeric);
create table rqprln (_idnum text, _idref text references reqprp (_idnum) on delete cascade, recnum numeric, linnum numeric, dscrpt text, linqty numeric, linprc numeric, extttl numeric, taxabl text);
create table prmchg (_idnum text unique, recnum numeric, dscrpt text, jobnum numeric, phsnum numeric, status numeric, aprdte date, actper numeric, postyr numeric, estamt numeric, estovh numeric, reqamt numeric, reqpft numeric, appamt numeric, cstamt numeric, ovhamt numeric, pftamt numeric, mrgamt numeric);
create table pmcgln (_idnum text, _idref text references prmchg (_idnum) on delete cascade, recnum numeric, linnum numeric, dscrpt text, estamt numeric, ovhmrk numeric, pftmrk numeric, reqprc numeric, aprprc numeric);
create table sbcgln (_idnum text, _idref text references prmchg (_idnum) on delete cascade, recnum numeric, linnum numeric, dscrpt text, vndnum numeric, vndctc numeric, ctclin numeric, cstcde numeric, csttyp numeric, bdgprc numeric, ovhmrk numeric, chgsts numeric, linref text);
create table if not exists srvinv (_idnum text unique, recnum numeric, ordnum text, jobnum numeric);
alter table srvinv add column invnum text;
alter table srvinv add column dscrpt text;
alter table srvinv add column clnnum numeric;
alter table srvinv add column locnum numeric;
alter table srvinv add column status numeric;
alter table srvinv add column actper numeric;
alter table srvinv add column postyr numeric;
alter table srvinv add column taxdst numeric;
alter table srvinv add column exmnum text;
alter table srvinv add column state_ text;
alter table srvinv add column taxabl numeric;
alter table srvinv add column nontax numeric;
alter table srvinv add column slstax numeric;
alter table srvinv add column invamt numeric;
alter table srvinv add column invttl numeric;
alter table srvinv add column depost numeric;
alter table srvinv add column dsctkn numeric;
alter table srvinv add column amtpad numeric;
alter table srvinv add column ttlpad numeric;
alter table srvinv add column invbal numeric;
alter table srvinv add column invnet numeric;
alter table srvinv add column dscavl numeric;
alter table srvinv add column gstrte numeric;
alter table srvinv add column pstrte numeric;
alter table srvinv add column hstrte numeric;
alter table srvinv add column pstcmp numeric;
alter table srvinv add column gstsbj numeric;
alter table srvinv add column pstsbj numeric;
alter table srvinv add column hstsbj numeric;
alter table srvinv add column gstamt numeric;
alter table srvinv add column pstamt numeric;
alter table srvinv add column hstamt numeric;
create table srvlin (_idnum text, _idref text references srvinv (_idnum) on delete cascade, recnum numeric, linnum numeric, dscrpt text, clnnum numeric, eqpnum numeric, asmnum numeric, asmchk text, prtqty numeric, prtprc numeric, extqty numeric, extprc numeric, slstax text, gstsbj text, pstsbj text, hstsbj text, gstamt numeric, pstamt numeric, hstamt numeric);
create table ca_tax (prvabr text, gstrte numeric, pstrte numeric, hstrte numeric, pstcmp numeric, qstpad numeric, ptclac numeric, gtclac numeric);
alter table reccln add column catxex numeric;
alter table reccln add column pstexm numeric;
create table bdgwrn (trntyp text, vndnum numeric, msgtyp numeric, toltyp numeric, tolamt numeric, tolpct numeric, tolmax numeric);
create table if not exists tkfprt (recnum numeric);
alter table tkfprt add column serinv numeric;
alter table tkfprt add column stkitm numeric;
create table if not exists bdglin (recnum numeric, phsnum numeric, cstcde numeric, matbdg numeric, labbdg numeric, eqpbdg numeric, subbdg numeric, othbdg numeric, usrcs6 numeric, usrcs7 numeric, usrcs8 numeric, usrcs9 numeric);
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
