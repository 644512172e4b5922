-- 税控柜(USB集线器)库: the device and hub port that holds each tax number, read by
-- SoftwarePathStorage.GetDeviceIDAndPort through MySQLHelper. qysh is the Base64 of the tax number's bytes.
CREATE DATABASE IF NOT EXISTS mbusbdb;
USE mbusbdb;
CREATE TABLE IF NOT EXISTS usbkeytb (devid VARCHAR(64), portno INT, qysh VARCHAR(128));
