-- Caffe_Kasa: the tables and views that the fiscal-reports window and myClass read and write (MariaDB,
-- server started with lower_case_table_names=1). Plainest form: only the columns the code names.

CREATE TABLE _konobari (
  id int NOT NULL AUTO_INCREMENT PRIMARY KEY,
  ime varchar(50) DEFAULT '', prezime varchar(50) DEFAULT '', nadimak varchar(50) DEFAULT '',
  sifra varchar(50), sifra_kartice varchar(50),
  omogucen int DEFAULT 1, tip int DEFAULT 1
);

CREATE TABLE `system` (dayNumber int NOT NULL);
INSERT INTO `system` (dayNumber) VALUES (1);

CREATE TABLE magacini (id int NOT NULL AUTO_INCREMENT PRIMARY KEY, naziv varchar(100));

CREATE TABLE poreskestope (id int NOT NULL AUTO_INCREMENT PRIMARY KEY, nazivStope varchar(10), vrednost double);

CREATE TABLE artikli (
  id int NOT NULL AUTO_INCREMENT PRIMARY KEY, naziv varchar(120),
  hrana int DEFAULT 0, roba int DEFAULT 1, idStope int
);
CREATE VIEW artikli_view AS
  SELECT artikli.*, poreskestope.nazivStope FROM artikli LEFT JOIN poreskestope ON artikli.idStope = poreskestope.id;

-- racuni.datum: date and time of the bill; racuni._datum: fiscal day as yyyyMMdd
CREATE TABLE racuni (
  id int NOT NULL AUTO_INCREMENT PRIMARY KEY,
  datum datetime, _datum char(8), dayNumber int, smena int DEFAULT 0, idMag int, computer_id varchar(50),
  ukupno double DEFAULT 0, _Cash double DEFAULT 0, _Card double DEFAULT 0, _Check double DEFAULT 0,
  _Wire_Transfer double DEFAULT 0, _Mobile_Money double DEFAULT 0, _Voucher double DEFAULT 0, _Other double DEFAULT 0,
  state int DEFAULT 0, sdcDateTime varchar(40), invoiceType int DEFAULT 0, transactionType int DEFAULT 0,
  invoiceNumber varchar(60), idPP int DEFAULT 0
);
CREATE VIEW racuni_view AS SELECT * FROM racuni;

CREATE TABLE taxItems (
  id int NOT NULL AUTO_INCREMENT PRIMARY KEY, id_racuna int,
  categoryType int, label varchar(10), amount double, rate double, categoryName varchar(50)
);
CREATE VIEW tax_view AS
  SELECT taxItems.*, racuni._datum, racuni.dayNumber, racuni.idMag, racuni.computer_id, racuni.state,
         racuni.invoiceType, racuni.transactionType
  FROM taxItems INNER JOIN racuni ON taxItems.id_racuna = racuni.id;

-- the bill's items; _skinutiSa: the warehouse the item is taken from
CREATE TABLE stracuni (
  id int NOT NULL AUTO_INCREMENT PRIMARY KEY, idRacuna int, tmpID int, idArt int, naziv varchar(120),
  kolicina double, cena double, storno int DEFAULT 0, isFiskal int DEFAULT 0, _skinutiSa int
);
CREATE VIEW stracuni_view AS
  SELECT stracuni.*, stracuni.kolicina * stracuni.cena AS ukupno, racuni.dayNumber, racuni.smena, racuni.idMag,
         racuni.invoiceType, racuni.transactionType, racuni._datum
  FROM stracuni INNER JOIN racuni ON stracuni.idRacuna = racuni.id;

-- normative (ingredients) of the bill's items, taken from warehouse idMag
CREATE TABLE stracuna_normativ (
  id int NOT NULL AUTO_INCREMENT PRIMARY KEY, tmpID int, idArt int, idMag int,
  kolicina double, storno int DEFAULT 0, isFiskal int DEFAULT 0
);

CREATE VIEW _stavke_racuna_roba AS
  SELECT stracuni.kolicina, stracuni.cena, artikli.roba, racuni.idMag, racuni.dayNumber, stracuni.isFiskal
  FROM stracuni INNER JOIN racuni ON stracuni.idRacuna = racuni.id INNER JOIN artikli ON stracuni.idArt = artikli.id
  WHERE stracuni.storno = 0;

-- open items of the tables (same columns as myClass._createTempTable, plus the day)
CREATE TABLE tmp_racuni (
  id int NOT NULL AUTO_INCREMENT PRIMARY KEY, barCode int, naziv char(120), kolicina double(15,3), porez int,
  cena double(15,2), ukupno double(15,2), porezProc int, idArt int, isPrint int DEFAULT 0, idKonobara int NOT NULL,
  nOrder int, brojStola int, idMagacina int, idPP int, _order int, _subTable int DEFAULT 0, kolicinaSec double(15,3),
  _skinutiSa int, dayNumber int
);
CREATE VIEW tmp_racuni_view AS
  SELECT tmp_racuni.*, artikli_view.nazivStope FROM tmp_racuni LEFT JOIN artikli_view ON tmp_racuni.idArt = artikli_view.id;

-- buyers (poslovni partneri): oznaka is the country code, jbkjs the public-sector number
CREATE TABLE pp_view (id int NOT NULL AUTO_INCREMENT PRIMARY KEY, naziv varchar(120), pib varchar(20), jbkjs varchar(20), oznaka varchar(5));

CREATE TABLE kep (
  id int NOT NULL AUTO_INCREMENT PRIMARY KEY, datumKnjizenja date, opisKnjizenja varchar(255),
  zaduzenje double, razduzenje double, idPP int, _roba int, _kes double, _cek double, _kartica double,
  _prometRobe double, _prometUsluge double, brojDokumenta varchar(255)
);

CREATE TABLE json_error (id int NOT NULL AUTO_INCREMENT PRIMARY KEY, name text);

-- stock per article and warehouse: ulaz (in), izlaz (out, recomputed by myClass._calculateStock), stanje = ulaz - izlaz
CREATE TABLE zalihe (
  idArt int NOT NULL, idMag int NOT NULL, ulaz double DEFAULT 0, izlaz double DEFAULT 0, stanje double DEFAULT 0,
  PRIMARY KEY (idArt, idMag)
);
