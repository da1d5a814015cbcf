-- Schema of the sySan card statistics (sySanDatabase): database sysan, table device_messages,
-- and the user that sySanService connects with through the ODBC DSN "sySan".
CREATE DATABASE IF NOT EXISTS sysan;
CREATE TABLE IF NOT EXISTS sysan.device_messages (
  id        INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  device_id VARCHAR(64)  NOT NULL,
  msg_type  VARCHAR(16)  NOT NULL,
  value     VARCHAR(255) NULL,
  timestamp TIMESTAMP    NOT NULL DEFAULT CURRENT_TIMESTAMP,
  KEY device_time (device_id, timestamp)
);
CREATE USER IF NOT EXISTS 'sySan'@'localhost' IDENTIFIED BY '<ODBC_PASSWORD>';
CREATE USER IF NOT EXISTS 'sySan'@'127.0.0.1' IDENTIFIED BY '<ODBC_PASSWORD>';
GRANT SELECT, INSERT ON sysan.* TO 'sySan'@'localhost';
GRANT SELECT, INSERT ON sysan.* TO 'sySan'@'127.0.0.1';
