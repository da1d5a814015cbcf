-- Validation database for ValidationService (GlobalConfig OdbcConfig: DSN "Validation",
-- ODBC_Command "SELECT Gueltigkeit FROM cards WHERE card_id = '%1%'"): one row per card.
CREATE DATABASE IF NOT EXISTS validation;
USE validation;
CREATE TABLE IF NOT EXISTS cards (
  card_id      VARCHAR(32) NOT NULL PRIMARY KEY,
  Gueltigkeit  VARCHAR(10) NOT NULL,
  validated_at DATETIME NULL
);
INSERT IGNORE INTO cards (card_id, Gueltigkeit) VALUES ('04A1B2C3', '31.12.2027'), ('04D5E6F7', '30.09.2026'), ('9010123456789012', '31.07.2027'),
  ('12345678', '31.03.2028'), ('345678', '31.03.2028');
CREATE USER IF NOT EXISTS 'validation'@'localhost' IDENTIFIED BY 'validation';
CREATE USER IF NOT EXISTS 'validation'@'127.0.0.1' IDENTIFIED BY 'validation';
GRANT SELECT, INSERT, UPDATE ON validation.* TO 'validation'@'localhost';
GRANT SELECT, INSERT, UPDATE ON validation.* TO 'validation'@'127.0.0.1';
