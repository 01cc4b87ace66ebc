-- Sample data for the start command. Account 1001: two contacts, three bank accounts and a Direct Debit;
-- account 1002: no contacts.
INSERT INTO Identity VALUES (11, 'Smith', 'John', '1234'), (12, 'Smith', 'Jane', '5678');
INSERT INTO AccountContact VALUES (2, 1001, 11), (3, 1001, 12);
INSERT INTO IdentityBanking VALUES
	(21, 11, 'First Bank', 'Checking', '123456789', 21000021, '1 Main Street', 'Springfield', 'IL', '62701', '2026-01-05', '2026-01-01', NULL),
	(22, 11, 'Credit Union', 'Savings', '987', 71000013, '9 Oak Avenue', 'Springfield', 'IL', '62702', '2026-03-01', '2026-02-01', '2027-12-31'),
	(23, 12, 'River Bank', 'Checking', '55554444', 81000210, '3 River Road', 'Peoria', 'IL', '61602', '2026-02-10', '2026-02-01', NULL);
INSERT INTO AccountDirectDebit VALUES (2, 1001, 21, 15, '2026-01-05', '2026-01-10', NULL, NULL, 0, 0);
INSERT INTO DirectDebitSetup VALUES (1, 5, 15, 21, 0);
INSERT INTO FeatureSwitch VALUES ('DirectDebitDonation', 1), ('DigitalPaymentAgreementWithDonation', 1);
INSERT INTO DonationSetup VALUES (2, 5.00);
INSERT INTO UserRight VALUES (29280), (35582), (35583), (35593), (35594);
