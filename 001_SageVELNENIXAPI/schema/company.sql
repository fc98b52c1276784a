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

-- Custom fields (issue 9): an object's custom fields are columns of its table named <first four letters>_u, one row
-- per record keyed by the record's _idnum; udfdef describes them (a field-property row each) and usrfld their prompts.
-- Posting periods: lgrprd gives each period of a fiscal year its first and last date.
create table udfdef (tblnam text, fldnme text, fldnum integer, xmltag text, fldtyp text, fldlen integer, flddec integer, lowval numeric, hghval numeric, relfld text, tbldsc text, author text, rptmn1 integer, rptmn2 integer, rptmn3 integer);
alter table usrfld add column usrdsc text;
create table actp_u (_idnum text unique references actpay (_idnum) on delete cascade);
insert into objlib values ('VendorCustomField', 'actp_u', 'Vendor', 'Y', 'Y', 'Y', 'Y', 2, 1, 0);
insert into objkey values ('actp_u', '_idnum', 1, 0);
create table lgrprd (postyr integer, actper integer, begdte date, enddte date);
