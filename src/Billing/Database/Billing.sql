-- The Billing tables of the Direct Debit applets.
CREATE TABLE AccountContact (
	AccountContactKey INTEGER PRIMARY KEY,
	AccountKey INTEGER NOT NULL,
	IdentityKey INTEGER NOT NULL
);

CREATE TABLE AccountDirectDebit (
	AccountDirectDebitKey INTEGER PRIMARY KEY,
	AccountKey INTEGER NOT NULL,
	IdentityBankingKey INTEGER,
	DirectDebitCycle INTEGER NOT NULL DEFAULT 0,
	TransmitDate DATETIME,
	EffectiveDate DATETIME,
	ExpireDate DATETIME,
	ExpireReason TEXT,
	IncludeDonation BOOLEAN NOT NULL DEFAULT 0,
	DonationAmount DECIMAL NOT NULL DEFAULT 0
);

CREATE TABLE DirectDebitSetup (
	DirectDebitSetupKey INTEGER PRIMARY KEY,
	DirectDebitCycle1Day INTEGER NOT NULL DEFAULT 0,
	DirectDebitCycle2Day INTEGER NOT NULL DEFAULT 0,
	DirectDebitCycle3Day INTEGER NOT NULL DEFAULT 0,
	DirectDebitCycle4Day INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE FeatureSwitch (
	SwitchType TEXT PRIMARY KEY,
	IsActivated BOOLEAN NOT NULL
);

CREATE TABLE DonationSetup (
	DonationSetupKey INTEGER PRIMARY KEY,
	DonationAmount DECIMAL NOT NULL
);
