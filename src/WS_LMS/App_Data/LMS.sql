-- The LMS database: tables, views, stored procedures and reference rows (T-SQL, batches split on GO).

CREATE TABLE customers (
    id int IDENTITY(1,1) PRIMARY KEY,
    l1name nvarchar(200), l2name nvarchar(200), contact_info nvarchar(200), Vat_No nvarchar(50),
    Address nvarchar(500), Contact_No nvarchar(50), Contact_Name nvarchar(200), Email nvarchar(200),
    Building_No nvarchar(50), Street_Name nvarchar(200), District nvarchar(200), City nvarchar(100),
    Country nvarchar(100), Postal_Code nvarchar(20), Additional_No nvarchar(50), Other_Buyer_Id nvarchar(50),
    Status int DEFAULT 1
)
GO
CREATE TABLE car_tools (id int IDENTITY(1,1) PRIMARY KEY, l1name nvarchar(200), l2name nvarchar(200))
GO
CREATE TABLE vehicle_brand (id int IDENTITY(1,1) PRIMARY KEY, l1name nvarchar(200), l2name nvarchar(200), Status int DEFAULT 1)
GO
CREATE TABLE vehicle_model (id int IDENTITY(1,1) PRIMARY KEY, l1name nvarchar(200), l2name nvarchar(200), veh_brand int, Status int DEFAULT 1)
GO
CREATE TABLE locations (id int IDENTITY(1,1) PRIMARY KEY, l1name nvarchar(200), l2name nvarchar(200), Status int DEFAULT 1)
GO
CREATE TABLE insurance_company (
    id int IDENTITY(1,1) PRIMARY KEY,
    l1name nvarchar(200), l2name nvarchar(200), VAT_NO nvarchar(50), Eaddress nvarchar(500), Aaddress nvarchar(500),
    Mobile nvarchar(50), Email nvarchar(200), Username nvarchar(100), Password nvarchar(100),
    Building_No nvarchar(50), Street_Name nvarchar(200), District nvarchar(200), City nvarchar(100),
    Country nvarchar(100), Postal_Code nvarchar(20), Additional_No nvarchar(50), Other_Buyer_Id nvarchar(50),
    Status int DEFAULT 1
)
GO
CREATE TABLE company (
    id int IDENTITY(1,1) PRIMARY KEY,
    l1name nvarchar(200), l2name nvarchar(200), telephone nvarchar(50), fax nvarchar(50),
    l1address nvarchar(500), l2address nvarchar(500), logo nvarchar(max), logo_name nvarchar(200),
    VAT_NO nvarchar(50), Vat_Percent decimal(18,2) DEFAULT 15, Status int DEFAULT 1
)
GO
CREATE TABLE UserTable (
    id int IDENTITY(1,1) PRIMARY KEY,
    username nvarchar(100), password nvarchar(100), perm_group nvarchar(50), Name nvarchar(200),
    Mobile_no nvarchar(50), Email_address nvarchar(200), Create_date datetime, Created_by nvarchar(100),
    Approval_limit decimal(18,2), Status int DEFAULT 1, def_lang nvarchar(10)
)
GO
CREATE TABLE USER_PRIVILEGE (id int IDENTITY(1,1) PRIMARY KEY, USERNAME nvarchar(100), TYPE_ID int, VALUE_ID int, USER_LIMIT decimal(18,2))
GO
CREATE TABLE APP_TREE (ID int PRIMARY KEY, PAGE_AR nvarchar(200), PAGE_EN nvarchar(200), PARENT_PAGE_ID int, IS_ACTIVE int)
GO
CREATE TABLE Dictionary (sKey nvarchar(100) PRIMARY KEY, l1 nvarchar(500), l2 nvarchar(500))
GO
CREATE TABLE vehicle_status (id int PRIMARY KEY, l1name nvarchar(200), l2name nvarchar(200), Status_Type int, sno int)
GO
CREATE TABLE Entry_type (id int PRIMARY KEY, Entry_Name nvarchar(100), followup_Day int, Entry_Aname nvarchar(100), Start_NO int)
GO
CREATE TABLE followup_status (Status_id int PRIMARY KEY, Status_Name nvarchar(100), Status_Aname nvarchar(100), Status_Type int)
GO
CREATE TABLE item (item_id int IDENTITY(1,1) PRIMARY KEY, item_name nvarchar(200), part_no nvarchar(100), quantity decimal(18,2), price decimal(18,2))
GO
CREATE TABLE vehicle_entry (
    entry_no int IDENTITY(1,1) PRIMARY KEY,
    entry_date datetime, veh_brand_code int, veh_model_code int, veh_year nvarchar(10), chassis_no nvarchar(100),
    arrival_date datetime, location_code int, ins_comp_code int, cus_code int, status int, status_date datetime,
    plate_no nvarchar(50), car_tools nvarchar(500), CreatedBy nvarchar(100), Contact_no nvarchar(50),
    claim_number nvarchar(100), damage_details nvarchar(max), sms_lang nvarchar(10), Expected_delivery_date datetime,
    complete_date datetime, EditReason nvarchar(500), Followup_date datetime, exit_date datetime, followup_status int,
    Total_Loss int, Customer_Feedback nvarchar(max), Integrate_Status nvarchar(50), Integrate_date datetime
)
GO
CREATE TABLE veh_followup (
    id int IDENTITY(1,1) PRIMARY KEY,
    entry_no int, description nvarchar(max), entry_type int, status int, created_by nvarchar(100),
    create_date datetime, User_List nvarchar(100), Log_Type nvarchar(50)
)
GO
CREATE TABLE veh_Notification (
    id int IDENTITY(1,1) PRIMARY KEY,
    entry_no int, followup_id int, description nvarchar(max), create_date datetime, Read_Msg bit
)
GO
-- Each follow-up becomes an unread notification.
CREATE TRIGGER veh_followup_notification ON veh_followup AFTER INSERT AS
INSERT INTO veh_Notification (entry_no, followup_id, description, create_date)
SELECT entry_no, id, description, create_date FROM inserted
GO
CREATE TABLE Attachment (
    id int IDENTITY(1,1) PRIMARY KEY,
    Title nvarchar(200), Atitle nvarchar(200), File_Path nvarchar(500), Create_date datetime, Entry_No int, Image_Path nvarchar(500)
)
GO
CREATE TABLE Document_Types (Id int IDENTITY(1,1) PRIMARY KEY, Type nvarchar(50), Name nvarchar(200), Aname nvarchar(200), Status int DEFAULT 1)
GO
CREATE TABLE Entry_Documents (
    Id int IDENTITY(1,1) PRIMARY KEY,
    Type_Id int, File_name nvarchar(500), Description nvarchar(500), Status nvarchar(50), Entry_no int,
    Create_Date datetime, Create_By nvarchar(100)
)
GO
CREATE TABLE quotation_entry (
    quot_no int IDENTITY(1,1) PRIMARY KEY,
    quot_date datetime, quot_company int, veh_entry_no int, discount decimal(18,2), part_no nvarchar(100),
    qty decimal(18,2), price decimal(18,2), estimate_fees decimal(18,2), labour decimal(18,2),
    repair_duration nvarchar(50), spare_parts decimal(18,2), Other_Amount decimal(18,2), lump_sum decimal(18,2),
    overall_discount decimal(18,2), row_no int, created_by nvarchar(100), Other_desc nvarchar(max), Followup_date datetime
)
GO
CREATE TABLE Quotation_item (
    id int IDENTITY(1,1) PRIMARY KEY,
    veh_entry_no int, quotation_no int, sno int, PART_NO nvarchar(100), item_name nvarchar(200),
    quantity decimal(18,2), price decimal(18,2), status int, total decimal(18,2)
)
GO
CREATE TABLE Other_Amounts (
    id int IDENTITY(1,1) PRIMARY KEY,
    Amount decimal(18,2), Entry_No int, Remarks nvarchar(500), quot_no int, Approved_Amount decimal(18,2)
)
GO
CREATE TABLE veh_approval (
    Id int IDENTITY(1,1) PRIMARY KEY,
    quot_no int, veh_entry_no int, Spare_Parts decimal(18,2), Labour decimal(18,2), Other_Amount decimal(18,2),
    excess_deductible decimal(18,2), overall_discount decimal(18,2), lump_sum decimal(18,2), estimate_fees decimal(18,2),
    discount decimal(18,2), depreciation decimal(18,2), deduct_aftervat decimal(18,2), discount_pcnt decimal(18,2),
    Vat_Percent decimal(18,2), vat_amount decimal(18,2), gross_amount decimal(18,2), net_amount decimal(18,2),
    Invoice_Number nvarchar(50), Created_By nvarchar(100), Approval_Date datetime, Approve_Date datetime,
    invoice_date datetime, Invoice_By nvarchar(100)
)
GO
-- The invoice register: vehicle invoices (TRN_TYPE 1) and manual invoices.
CREATE TABLE invoice_entry (
    invoice_no int IDENTITY(1,1) PRIMARY KEY,
    invoice_date datetime, Total decimal(18,2), TRN_TYPE int, veh_entry_no int, quot_no int, Integration_amount decimal(18,2)
)
GO
CREATE TABLE inv_Payment (
    id int IDENTITY(1,1) PRIMARY KEY,
    quot_no int, veh_entry_no int, net_amount decimal(18,2), Paid_amount decimal(18,2), Paid_Date datetime,
    Created_By nvarchar(100), Invoice_Number nvarchar(50), Created_Date datetime
)
GO
-- Numbered apart from the quotations: the invoice register holds both under quot_no.
CREATE TABLE Invoice_Manual (
    invoice_no int IDENTITY(100001,1) PRIMARY KEY,
    ID AS (invoice_no),
    CUSTOMER_NAME nvarchar(200), CUSTOMER_ADDRESS nvarchar(500), CUSTOMER_VATNO nvarchar(50), DESCRIPTION nvarchar(max),
    REMARK nvarchar(500), AMOUNT decimal(18,2), QUANTITY decimal(18,2), TOTAL decimal(18,2), PAYMENT_MODE nvarchar(50),
    CREATE_DATE datetime, CREATED_BY nvarchar(100), TRN_TYPE int, ENTRY_NO int, CUSTOMER_ID int, CONTACT_NO nvarchar(50)
)
GO
-- Every manual invoice but a TRN_TYPE 3 one is entered in the invoice register.
CREATE TRIGGER Invoice_Manual_register ON Invoice_Manual AFTER INSERT AS
INSERT INTO invoice_entry (invoice_date, Total, TRN_TYPE, veh_entry_no, quot_no, Integration_amount)
SELECT CREATE_DATE, TOTAL, TRN_TYPE, ENTRY_NO, ID, TOTAL FROM inserted WHERE TRN_TYPE <> 3
GO
-- The e-invoice QR code of an invoice: TRN_TYPE 1 vehicle invoices, 2 manual invoices.
CREATE TABLE Inv_Image (
    id int IDENTITY(1,1) PRIMARY KEY,
    CMP_ID int, brn_code int, TRN_TYPE int DEFAULT 1, invoice_no int, photo varbinary(max)
)
GO
-- Receipt (type_code 1) and payment (type_code 2) vouchers.
CREATE TABLE trans (
    rec_pay_no int IDENTITY(1,1) PRIMARY KEY,
    Trans_no AS (rec_pay_no),
    Voucher_no nvarchar(50), entry_no int, entry_type nvarchar(50), pay_type nvarchar(50), acc_name nvarchar(200),
    amount decimal(18,2), deduction decimal(18,2), depreceation decimal(18,2), note nvarchar(500),
    entry_by nvarchar(100), entry_date datetime, update_by nvarchar(100), type_code int
)
GO
CREATE TABLE Object_Track (
    id int IDENTITY(1,1) PRIMARY KEY,
    Entry_Window nvarchar(200), Object_Name nvarchar(200), Focus_Time nvarchar(50), Leave_Time nvarchar(50),
    Username nvarchar(100), Trn_No nvarchar(50), trn_date datetime, trn_type nvarchar(50), Entry_No nvarchar(50)
)
GO
CREATE TABLE sms_ini (
    sms_url nvarchar(500), sms_parameter nvarchar(500), sms_id nvarchar(100), sms_count int, refill_date datetime,
    sms_header nvarchar(100), sms_complete_en nvarchar(500), sms_complete_ar nvarchar(500), sms_approve_en nvarchar(500),
    sms_approve_ar nvarchar(500), sms_Entry_en nvarchar(500), sms_entry_ar nvarchar(500), sms_quot_en nvarchar(500),
    sms_quot_ar nvarchar(500)
)
GO
CREATE TABLE SMS_LOG (
    id int IDENTITY(1,1) PRIMARY KEY,
    Entry_no int, Mobilenumer nvarchar(50), Message nvarchar(max), Response nvarchar(max), Create_Date datetime
)
GO
CREATE TABLE Api_Ini (id int PRIMARY KEY, api_url nvarchar(500), user_id nvarchar(100), password nvarchar(100), Tokan nvarchar(max))
GO
CREATE TABLE Integration_Log (
    id int IDENTITY(1,1) PRIMARY KEY,
    Veh_Entry_no int, Integrate_date datetime, Integrate_status nvarchar(50), Integarte_Message nvarchar(max),
    User_id nvarchar(100), Error_Message nvarchar(max), Entry_Type nvarchar(50)
)
GO

-- Views

-- A vehicle entry with the names of what it refers to, its quotation and its invoice.
CREATE VIEW v_vehicle_entry_details AS
SELECT v.entry_no, v.entry_date, v.veh_brand_code, b.l1name AS brand_l1name, b.l2name AS brand_l2name,
       v.veh_model_code, m.l1name AS model_l1name, m.l2name AS model_l2name, v.veh_year, v.chassis_no, v.arrival_date,
       v.location_code, l.l1name AS location_l1name, l.l2name AS location_l2name,
       v.ins_comp_code, i.l1name AS insurance_l1name, i.l2name AS insurance_l2name,
       v.cus_code, c.l1name AS customer_l1name, c.l2name AS customer_l2name,
       v.status, s.l1name AS status_l1name, s.l2name AS status_l2name, v.status_date, v.plate_no, v.car_tools,
       v.CreatedBy, v.Contact_no, v.claim_number, v.damage_details, v.sms_lang, v.Expected_delivery_date, v.complete_date,
       v.exit_date, v.Followup_date, v.followup_status, v.Total_Loss, v.Customer_Feedback, v.EditReason,
       v.Integrate_Status, v.Integrate_date, q.quot_no, a.invoice_date, a.net_amount
FROM vehicle_entry v
LEFT JOIN vehicle_brand b ON b.id = v.veh_brand_code
LEFT JOIN vehicle_model m ON m.id = v.veh_model_code
LEFT JOIN locations l ON l.id = v.location_code
LEFT JOIN insurance_company i ON i.id = v.ins_comp_code
LEFT JOIN customers c ON c.id = v.cus_code
LEFT JOIN vehicle_status s ON s.id = v.status
LEFT JOIN quotation_entry q ON q.veh_entry_no = v.entry_no
LEFT JOIN veh_approval a ON a.quot_no = q.quot_no
GO
CREATE VIEW v_quotation_entry_details AS
SELECT q.quot_no, q.quot_date, q.quot_company, i.l1name AS insurance_l1name, i.l2name AS insurance_l2name,
       q.veh_entry_no, v.plate_no, v.chassis_no, v.claim_number, c.l1name AS customer_l1name, c.l2name AS customer_l2name,
       q.discount, q.price, q.estimate_fees, q.labour, q.repair_duration, q.spare_parts, q.Other_Amount, q.Other_desc,
       q.lump_sum, q.overall_discount, q.created_by, q.Followup_date
FROM quotation_entry q
LEFT JOIN vehicle_entry v ON v.entry_no = q.veh_entry_no
LEFT JOIN customers c ON c.id = v.cus_code
LEFT JOIN insurance_company i ON i.id = q.quot_company
GO
CREATE VIEW v_invoice_entry_details AS
SELECT a.Id, a.quot_no, a.veh_entry_no, e.invoice_no, a.invoice_date, a.Approval_Date, a.Spare_Parts, a.Labour,
       a.Other_Amount, a.excess_deductible, a.overall_discount, a.lump_sum, a.estimate_fees, a.discount, a.depreciation,
       a.deduct_aftervat, a.discount_pcnt, a.Vat_Percent, a.vat_amount, a.gross_amount, a.net_amount, a.Invoice_By,
       v.plate_no, v.chassis_no, v.claim_number, c.l1name AS customer_l1name, c.l2name AS customer_l2name,
       c.Vat_No AS customer_vat_no, i.l1name AS insurance_l1name, i.l2name AS insurance_l2name, i.VAT_NO AS insurance_vat_no
FROM veh_approval a
LEFT JOIN invoice_entry e ON e.quot_no = a.quot_no AND e.TRN_TYPE = 1
LEFT JOIN vehicle_entry v ON v.entry_no = a.veh_entry_no
LEFT JOIN customers c ON c.id = v.cus_code
LEFT JOIN insurance_company i ON i.id = v.ins_comp_code
GO
-- Unread reminders of the last 48 hours for vehicles still in the workshop.
CREATE VIEW v_get_notification AS
SELECT n.id AS Id, n.entry_no, v.plate_no, c.l1name AS Cusname, s.l1name AS status, n.description, n.create_date, n.Read_Msg
FROM veh_Notification n
INNER JOIN vehicle_entry v ON v.entry_no = n.entry_no
LEFT JOIN vehicle_status s ON s.id = v.status
LEFT JOIN customers c ON c.id = v.cus_code
WHERE n.create_date > DATEADD(HOUR, -48, GETDATE()) AND n.Read_Msg IS NULL AND v.exit_date IS NULL
GO
-- Vehicle entries and quotations whose follow-up date has come.
CREATE VIEW notification AS
SELECT v.entry_no, v.plate_no, t.Entry_Name AS Entry_Type, v.entry_date AS Entry_Date, s.l1name AS Vehicle_Status, v.CreatedBy AS Entry_User
FROM vehicle_entry v
INNER JOIN Entry_type t ON t.id = 1
LEFT JOIN vehicle_status s ON s.id = v.status
WHERE v.Followup_date <= GETDATE() AND v.exit_date IS NULL
UNION ALL
SELECT v.entry_no, v.plate_no, t.Entry_Name, q.quot_date, s.l1name, q.created_by
FROM quotation_entry q
INNER JOIN vehicle_entry v ON v.entry_no = q.veh_entry_no
INNER JOIN Entry_type t ON t.id = 2
LEFT JOIN vehicle_status s ON s.id = v.status
WHERE q.Followup_date <= GETDATE() AND v.exit_date IS NULL
GO
-- Vehicles in the workshop by stage.
CREATE VIEW veh_stat AS
SELECT (SELECT COUNT(*) FROM vehicle_entry WHERE exit_date IS NULL) AS Vehicl_In,
       (SELECT COUNT(*) FROM vehicle_entry v WHERE v.exit_date IS NULL
           AND NOT EXISTS (SELECT 1 FROM quotation_entry q WHERE q.veh_entry_no = v.entry_no)) AS Pending_qout,
       (SELECT COUNT(*) FROM quotation_entry q INNER JOIN vehicle_entry v ON v.entry_no = q.veh_entry_no WHERE v.exit_date IS NULL
           AND NOT EXISTS (SELECT 1 FROM veh_approval a WHERE a.quot_no = q.quot_no)) AS Pending_Approve,
       (SELECT COUNT(*) FROM veh_approval a INNER JOIN vehicle_entry v ON v.entry_no = a.veh_entry_no
           WHERE v.exit_date IS NULL AND a.invoice_date IS NULL) AS Under_Repair,
       (SELECT COUNT(*) FROM veh_approval a INNER JOIN vehicle_entry v ON v.entry_no = a.veh_entry_no
           WHERE v.exit_date IS NULL AND a.invoice_date IS NOT NULL) AS Invoiced
GO
-- Vehicle invoices, paid when their payments reach their total.
CREATE VIEW veh_pay_stat AS
SELECT COUNT(*) AS Total_Invoice,
       COUNT(CASE WHEN ISNULL(p.paid, 0) < i.Total THEN 1 END) AS Unpaid_Invoice,
       COUNT(CASE WHEN ISNULL(p.paid, 0) >= i.Total THEN 1 END) AS Paid_Invoice
FROM invoice_entry i
LEFT JOIN (SELECT quot_no, SUM(Paid_amount) AS paid FROM inv_Payment GROUP BY quot_no) p ON p.quot_no = i.quot_no
WHERE i.TRN_TYPE = 1
GO
-- Vehicles in the workshop by the type of their follow-up status.
CREATE VIEW veh_follow_stat AS
SELECT COUNT(CASE WHEN f.Status_Type = 1 THEN 1 END) AS Quotation,
       COUNT(CASE WHEN f.Status_Type = 2 THEN 1 END) AS Approval,
       COUNT(CASE WHEN f.Status_Type = 3 THEN 1 END) AS Invoice,
       COUNT(CASE WHEN f.Status_Type = 4 THEN 1 END) AS Others
FROM vehicle_entry v
INNER JOIN followup_status f ON f.Status_id = v.followup_status
WHERE v.exit_date IS NULL
GO
-- The days each vehicle spent between its stages.
CREATE VIEW V_VEH_TRN_DAYS AS
SELECT v.entry_no, v.entry_date, q.quot_date, DATEDIFF(DAY, v.entry_date, q.quot_date) AS Qout_Day,
       a.Approve_Date AS Approve_date, DATEDIFF(DAY, q.quot_date, a.Approve_Date) AS Approve_Day,
       a.invoice_date, DATEDIFF(DAY, a.Approve_Date, a.invoice_date) AS Inv_day, v.exit_date AS Exit_date, v.plate_no,
       s.l2name AS VEHICLE_STATUS, v.complete_date AS Work_Completed_Date,
       DATEDIFF(DAY, v.entry_date, v.complete_date) AS Completed_Day,
       (SELECT f.description FROM veh_followup f
           WHERE f.id = (SELECT MAX(id) FROM veh_followup WHERE entry_no = v.entry_no)) AS Followup_Message,
       v.Followup_date AS Followup_Date
FROM vehicle_entry v
LEFT JOIN quotation_entry q ON q.veh_entry_no = v.entry_no
LEFT JOIN veh_approval a ON a.quot_no = q.quot_no
LEFT JOIN vehicle_status s ON s.id = v.status
GO
-- Who created each stage of a vehicle entry.
CREATE VIEW v_veh_createby AS
SELECT v.entry_no, v.entry_date, q.quot_no, q.quot_date, a.Approval_Date, v.CreatedBy AS Create_User,
       q.created_by AS Quotation_User, a.Created_By AS Approve_USER, a.Invoice_By AS Invoice_User, a.invoice_date AS Invoice_date
FROM vehicle_entry v
LEFT JOIN quotation_entry q ON q.veh_entry_no = v.entry_no
LEFT JOIN veh_approval a ON a.quot_no = q.quot_no
GO
CREATE VIEW v_user_entries AS
SELECT u.username,
       (SELECT COUNT(*) FROM vehicle_entry WHERE CreatedBy = u.username) AS No_of_Entry,
       (SELECT COUNT(*) FROM quotation_entry WHERE created_by = u.username) AS No_of_Qoute,
       (SELECT COUNT(*) FROM veh_approval WHERE Created_By = u.username) AS No_of_Approve,
       (SELECT COUNT(*) FROM veh_approval WHERE Invoice_By = u.username) AS No_of_Invoice
FROM UserTable u
GO
-- Vehicle entries by status.
CREATE VIEW VEHICLE_ENTRY_SUMMARY AS
SELECT s.id AS status, s.l1name, s.l2name, COUNT(v.entry_no) AS No_of_Entry
FROM vehicle_status s
LEFT JOIN vehicle_entry v ON v.status = s.id
GROUP BY s.id, s.l1name, s.l2name
GO

-- Stored procedures

-- Vehicle search: a NULL parameter filters nothing; '1' in @invoiced, @total_loss, @car_exit or @delayed keeps
-- only the invoiced, total-loss, exited or overdue vehicles.
CREATE PROCEDURE Get_vehdet1
    @Entry_no nvarchar(50) = NULL, @invoice_no nvarchar(50) = NULL, @Qout_no nvarchar(50) = NULL,
    @Plate_no nvarchar(50) = NULL, @Chassis_no nvarchar(100) = NULL, @Entry_date1 nvarchar(30) = NULL,
    @Entry_date2 nvarchar(30) = NULL, @Loc_id nvarchar(50) = NULL, @Ins_id nvarchar(50) = NULL,
    @Cuscode nvarchar(50) = NULL, @stat_code nvarchar(50) = NULL, @complete_date1 nvarchar(30) = NULL,
    @complete_date2 nvarchar(30) = NULL, @arrival_date1 nvarchar(30) = NULL, @arrival_date2 nvarchar(30) = NULL,
    @exit_date1 nvarchar(30) = NULL, @exit_date2 nvarchar(30) = NULL, @contact_no nvarchar(50) = NULL,
    @invoiced nvarchar(10) = NULL, @total_loss nvarchar(10) = NULL, @car_exit nvarchar(10) = NULL,
    @vehbrand nvarchar(50) = NULL, @vehmodel nvarchar(50) = NULL, @followup_status nvarchar(50) = NULL,
    @delayed nvarchar(10) = NULL, @claim_no nvarchar(100) = NULL, @date_type nvarchar(10) = '0',
    @lang int = 1, @power_user int = 0
AS
SELECT d.* FROM v_vehicle_entry_details d
WHERE (@Entry_no IS NULL OR d.entry_no = @Entry_no)
  AND (@invoice_no IS NULL OR EXISTS (SELECT 1 FROM invoice_entry e WHERE e.veh_entry_no = d.entry_no AND e.invoice_no = @invoice_no))
  AND (@Qout_no IS NULL OR d.quot_no = @Qout_no)
  AND (@Plate_no IS NULL OR d.plate_no LIKE '%' + @Plate_no + '%')
  AND (@Chassis_no IS NULL OR d.chassis_no LIKE '%' + @Chassis_no + '%')
  AND (@contact_no IS NULL OR d.Contact_no LIKE '%' + @contact_no + '%')
  AND (@claim_no IS NULL OR d.claim_number LIKE '%' + @claim_no + '%')
  AND (@Loc_id IS NULL OR d.location_code = @Loc_id)
  AND (@Ins_id IS NULL OR d.ins_comp_code = @Ins_id)
  AND (@Cuscode IS NULL OR d.cus_code = @Cuscode)
  AND (@stat_code IS NULL OR d.status = @stat_code)
  AND (@vehbrand IS NULL OR d.veh_brand_code = @vehbrand)
  AND (@vehmodel IS NULL OR d.veh_model_code = @vehmodel)
  AND (@followup_status IS NULL OR d.followup_status = @followup_status)
  AND (@Entry_date1 IS NULL OR CAST(d.entry_date AS date) >= @Entry_date1)
  AND (@Entry_date2 IS NULL OR CAST(d.entry_date AS date) <= @Entry_date2)
  AND (@complete_date1 IS NULL OR CAST(d.complete_date AS date) >= @complete_date1)
  AND (@complete_date2 IS NULL OR CAST(d.complete_date AS date) <= @complete_date2)
  AND (@arrival_date1 IS NULL OR CAST(d.arrival_date AS date) >= @arrival_date1)
  AND (@arrival_date2 IS NULL OR CAST(d.arrival_date AS date) <= @arrival_date2)
  AND (@exit_date1 IS NULL OR CAST(d.exit_date AS date) >= @exit_date1)
  AND (@exit_date2 IS NULL OR CAST(d.exit_date AS date) <= @exit_date2)
  AND (ISNULL(@invoiced, '') <> '1' OR d.invoice_date IS NOT NULL)
  AND (ISNULL(@total_loss, '') <> '1' OR d.Total_Loss = 1)
  AND (ISNULL(@car_exit, '') <> '1' OR d.exit_date IS NOT NULL)
  AND (ISNULL(@delayed, '') <> '1' OR (d.exit_date IS NULL AND d.Expected_delivery_date < GETDATE()))
ORDER BY d.entry_no DESC
GO
-- A vehicle by one of its numbers: @IdType 1 entry, 2 quotation, 3 plate, 4 chassis, 5 claim.
CREATE PROCEDURE Get_vehdetById @IdType nvarchar(10), @SearchId nvarchar(100)
AS
SELECT d.* FROM v_vehicle_entry_details d
WHERE (@IdType = 1 AND CAST(d.entry_no AS nvarchar(50)) = @SearchId) OR (@IdType = 2 AND CAST(d.quot_no AS nvarchar(50)) = @SearchId)
   OR (@IdType = 3 AND d.plate_no = @SearchId) OR (@IdType = 4 AND d.chassis_no = @SearchId)
   OR (@IdType = 5 AND d.claim_number = @SearchId)
GO
CREATE PROCEDURE GET_VEHICLE_ENTRY_DETAILS
AS
SELECT * FROM v_vehicle_entry_details ORDER BY entry_no DESC
GO
CREATE PROCEDURE GET_VEHICLE_ENTRY_DETAILS_ENTRY_NO @entry_no nvarchar(50)
AS
SELECT * FROM v_vehicle_entry_details WHERE entry_no = @entry_no
GO
-- The entry and what hangs on it; its invoices and payments stay on record.
CREATE PROCEDURE DELETE_VEHICLE_ENTRY @entry_no nvarchar(50)
AS
BEGIN
    DELETE FROM veh_Notification WHERE entry_no = @entry_no;
    DELETE FROM veh_followup WHERE entry_no = @entry_no;
    DELETE FROM Attachment WHERE Entry_No = @entry_no;
    DELETE FROM Entry_Documents WHERE Entry_no = @entry_no;
    DELETE FROM Quotation_item WHERE veh_entry_no = @entry_no;
    DELETE FROM Other_Amounts WHERE Entry_No = @entry_no;
    DELETE FROM veh_approval WHERE veh_entry_no = @entry_no;
    DELETE FROM quotation_entry WHERE veh_entry_no = @entry_no;
    DELETE FROM vehicle_entry WHERE entry_no = @entry_no;
END
GO
-- Each user's entries, quotations, approvals and invoices between two dates (yyyyMMdd).
CREATE PROCEDURE GET_USER_ENTRIES_BY_DATE @dt1 nvarchar(10), @dt2 nvarchar(10)
AS
SELECT u.username,
       (SELECT COUNT(*) FROM vehicle_entry WHERE CreatedBy = u.username
           AND CONVERT(varchar, CAST(entry_date AS date), 112) BETWEEN @dt1 AND @dt2) AS No_of_Entry,
       (SELECT COUNT(*) FROM quotation_entry WHERE created_by = u.username
           AND CONVERT(varchar, CAST(quot_date AS date), 112) BETWEEN @dt1 AND @dt2) AS No_of_Qoute,
       (SELECT COUNT(*) FROM veh_approval WHERE Created_By = u.username
           AND CONVERT(varchar, CAST(Approval_Date AS date), 112) BETWEEN @dt1 AND @dt2) AS No_of_Approve,
       (SELECT COUNT(*) FROM veh_approval WHERE Invoice_By = u.username
           AND CONVERT(varchar, CAST(invoice_date AS date), 112) BETWEEN @dt1 AND @dt2) AS No_of_Invoice
FROM UserTable u
ORDER BY u.username
GO
CREATE PROCEDURE GET_QUOTATION_ENTRY_DETAILS
AS
SELECT * FROM v_quotation_entry_details ORDER BY quot_no DESC
GO
CREATE PROCEDURE GET_QUOTATION_ENTRY_DETAILS_BY_ID @quot_no nvarchar(50)
AS
SELECT * FROM v_quotation_entry_details WHERE quot_no = @quot_no
GO
CREATE PROCEDURE GET_INVOICE_ENTRY_DETAILS
AS
SELECT * FROM v_invoice_entry_details ORDER BY quot_no DESC
GO
-- The invoice of a quotation with its e-invoice QR code.
CREATE PROCEDURE GET_INVOICE_ENTRY_DETAILS_BY_ID @quot_no nvarchar(50)
AS
SELECT d.*, img.photo FROM v_invoice_entry_details d
LEFT JOIN Inv_Image img ON img.invoice_no = d.quot_no AND img.TRN_TYPE = 1
WHERE d.quot_no = @quot_no
GO
-- The invoices of an entry for the accounting integration, by TRN_TYPE.
CREATE PROCEDURE GET_INVOICE_DETAILS_BY_ID @entry_no nvarchar(50), @entry_type int
AS
SELECT e.invoice_no, e.invoice_date, e.Total, e.TRN_TYPE, e.veh_entry_no, e.quot_no, e.Integration_amount,
       v.Integrate_Status, v.Integrate_date
FROM invoice_entry e
LEFT JOIN vehicle_entry v ON v.entry_no = e.veh_entry_no
WHERE e.veh_entry_no = @entry_no AND e.TRN_TYPE = @entry_type
GO
CREATE PROCEDURE Get_userById @Username nvarchar(100), @Password nvarchar(100)
AS
SELECT id, username, Name, perm_group, Mobile_no, Email_address, Approval_limit, def_lang, Status
FROM UserTable WHERE username = @Username AND password = @Password
GO
-- Each document type, and whether the entry has it.
CREATE PROCEDURE GET_VEHICLE_DOCSTATUS_ENTRY_NO @entry_no nvarchar(50)
AS
SELECT dt.Id, dt.Name, dt.Aname, COUNT(ed.Id) AS Documents, CASE WHEN COUNT(ed.Id) > 0 THEN 1 ELSE 0 END AS Received
FROM Document_Types dt
LEFT JOIN Entry_Documents ed ON ed.Type_Id = dt.Id AND ed.Entry_no = @entry_no
WHERE dt.Status = 1
GROUP BY dt.Id, dt.Name, dt.Aname
GO
CREATE PROCEDURE update_invoice_info @quot_no nvarchar(50), @invoice_date nvarchar(30), @user_id nvarchar(100)
AS
UPDATE veh_approval SET invoice_date = @invoice_date, Invoice_By = @user_id WHERE quot_no = @quot_no
GO
-- For the QR code of a vehicle invoice: seller, VAT number, time, total with VAT, VAT, images stored.
CREATE PROCEDURE GET_QRCODE_DETAILS @INV_no nvarchar(50)
AS
SELECT c.l1name, c.VAT_NO, ISNULL(a.invoice_date, GETDATE()) AS invoice_date, a.net_amount,
       ISNULL(a.vat_amount, ROUND(a.net_amount * c.Vat_Percent / (100.0 + c.Vat_Percent), 2)) AS vat_amount,
       (SELECT COUNT(*) FROM Inv_Image WHERE invoice_no = @INV_no AND TRN_TYPE = 1) AS images
FROM veh_approval a CROSS JOIN company c
WHERE a.quot_no = @INV_no AND c.id = (SELECT MIN(id) FROM company)
GO
-- For the QR code of a manual invoice: seller, VAT number, time, total with VAT, VAT, images stored.
CREATE PROCEDURE GET_MANUAL_QRCODE_DETAILS @INV_no nvarchar(50)
AS
SELECT c.l1name, c.VAT_NO, ISNULL(m.CREATE_DATE, GETDATE()) AS invoice_date, m.TOTAL,
       ROUND(m.TOTAL * c.Vat_Percent / (100.0 + c.Vat_Percent), 2) AS vat_amount,
       (SELECT COUNT(*) FROM Inv_Image WHERE invoice_no = @INV_no AND TRN_TYPE = 2) AS images
FROM Invoice_Manual m CROSS JOIN company c
WHERE m.ID = @INV_no AND c.id = (SELECT MIN(id) FROM company)
GO

-- Reference rows

INSERT INTO vehicle_status (id, l1name, l2name, Status_Type, sno) VALUES
(1, N'استلام المركبة', 'Vehicle received', 1, 1),
(2, N'بانتظار عرض السعر', 'Waiting for quotation', 1, 2),
(3, N'بانتظار الموافقة', 'Waiting for approval', 1, 3),
(4, N'تمت الموافقة', 'Approved', 1, 4),
(5, N'تحت الإصلاح', 'Under repair', 1, 5),
(6, N'بانتظار قطع الغيار', 'Waiting for spare parts', 1, 6),
(7, N'اكتمل العمل', 'Work completed', 2, 7),
(8, N'تم التسليم', 'Delivered', 2, 8),
(9, N'خسارة كلية', 'Total loss', 2, 9);
INSERT INTO Entry_type (id, Entry_Name, followup_Day, Entry_Aname, Start_NO) VALUES
(1, 'Vehicle Entry', 2, N'دخول مركبة', 1),
(2, 'Quotation', 3, N'عرض سعر', 1);
INSERT INTO followup_status (Status_id, Status_Name, Status_Aname, Status_Type) VALUES
(1, 'Waiting for quotation', N'بانتظار عرض السعر', 1),
(2, 'Waiting for approval', N'بانتظار الموافقة', 2),
(3, 'Waiting for invoice', N'بانتظار الفاتورة', 3),
(4, 'Other', N'أخرى', 4);
INSERT INTO APP_TREE (ID, PAGE_AR, PAGE_EN, PARENT_PAGE_ID, IS_ACTIVE) VALUES
(1, N'الرئيسية', 'Home', 0, 1),
(2, N'لوحة المعلومات', 'Dashboard', 0, 1),
(3, N'العملاء', 'Customers', 0, 1),
(4, N'الماركات', 'Vehicle brands', 0, 1),
(5, N'الموديلات', 'Vehicle models', 0, 1),
(6, N'الإعدادات', 'Settings', 0, 1),
(7, N'المستخدمون', 'Users', 6, 1),
(8, N'الصلاحيات', 'Privileges', 6, 1),
(9, N'دخول المركبات', 'Vehicle entry', 0, 1),
(10, N'الشركة', 'Company', 6, 1),
(11, N'عروض الأسعار', 'Quotations', 0, 1),
(12, N'موافقات التأمين', 'Insurance approvals', 0, 1),
(13, N'الفواتير', 'Invoices', 0, 1),
(14, N'السندات', 'Vouchers', 0, 1),
(15, N'التقارير', 'Reports', 0, 1),
(16, N'المتابعات', 'Follow-ups', 0, 1);
INSERT INTO Dictionary (sKey, l1, l2) VALUES
('customer', N'العميل', 'Customer'),
('vehicle', N'المركبة', 'Vehicle'),
('plate_no', N'رقم اللوحة', 'Plate no.'),
('quotation', N'عرض السعر', 'Quotation'),
('invoice', N'الفاتورة', 'Invoice'),
('save', N'حفظ', 'Save');
INSERT INTO item (item_name, part_no, quantity, price) VALUES
('Front bumper', 'FB-100', 10, 850),
('Headlamp', 'HL-200', 12, 420),
('Side mirror', 'SM-300', 8, 260);
INSERT INTO company (l1name, l2name, telephone, l1address, l2address, VAT_NO, Vat_Percent) VALUES
(N'ورشة إصلاح المركبات', 'Vehicle Repair Workshop', '0110000000', N'الرياض', 'Riyadh', '300000000000003', 15);
INSERT INTO sms_ini (sms_url, sms_parameter, sms_id, sms_count, sms_header, sms_complete_en, sms_complete_ar,
    sms_approve_en, sms_approve_ar, sms_Entry_en, sms_entry_ar, sms_quot_en, sms_quot_ar) VALUES
('https://sms.example/send', 'user=&pass=&to={0}&text={1}', 'LMS', 0, 'Workshop',
 'Your vehicle is ready.', N'مركبتك جاهزة.', 'Your repair is approved.', N'تمت الموافقة على الإصلاح.',
 'Your vehicle has been received.', N'تم استلام مركبتك.', 'Your quotation is ready.', N'عرض السعر جاهز.');
INSERT INTO Api_Ini (id, api_url, user_id, password, Tokan) VALUES (1, 'https://accounting.example/api', 'lms', '', '');
GO
