-- Stand-in tables of the maker's Resources module and sign-in: identities, their bank accounts, the user's rights.
CREATE TABLE Identity (
	IdentityKey INTEGER PRIMARY KEY,
	LastName TEXT NOT NULL,
	FirstName TEXT NOT NULL,
	IDLast4 TEXT
);

CREATE TABLE IdentityBanking (
	IdentityBankingKey INTEGER PRIMARY KEY,
	IdentityKey INTEGER NOT NULL,
	Bank TEXT,
	BankAccountType TEXT NOT NULL DEFAULT 'Checking',
	BankAccountNumber TEXT,
	BankRoutingNumber INTEGER NOT NULL DEFAULT 0,
	BankAddress TEXT,
	BankCity TEXT,
	BankState TEXT,
	BankZIP TEXT,
	DirectDebitTransmitDate DATETIME,
	EffectiveDate DATETIME,
	ExpireDate DATETIME
);

CREATE TABLE UserRight (
	AccessID INTEGER PRIMARY KEY
);
