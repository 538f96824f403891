CREATE TABLE `tbl_users` (
    `user_id` INTEGER PRIMARY KEY AUTOINCREMENT,
    `user_code` TEXT,
    `user_name` TEXT,
    `user_nationalcode` TEXT,
    `user_tell` TEXT,
    `user_phone` TEXT,
    `user_address` TEXT,
    `user_desc` TEXT
);

CREATE TABLE `tbl_facilities` (
    `faci_id` INTEGER PRIMARY KEY AUTOINCREMENT,
    `faci_number` TEXT,
    `faci_borrower` TEXT,
    `faci_sponsor1` TEXT,
    `faci_sponsor2` TEXT,
    `faci_sponsor3` TEXT,
    `faci_sponsor4` TEXT,
    `faci_sponsor5` TEXT
);

CREATE TABLE `tbl_config` (
    `config_id` INTEGER PRIMARY KEY,
    `config_code` TEXT,
    `config_name` TEXT,
    `config_tell` TEXT,
    `config_address` TEXT
);

CREATE TABLE `tbl_sms` (
    `sms_id` INTEGER PRIMARY KEY,
    `sms_user` TEXT,
    `sms_pass` TEXT,
    `sms_api` TEXT,
    `sms_phone` TEXT,
    `sms_sponsor` TEXT,
    `sms_borrower` TEXT
);

INSERT INTO `tbl_config` (`config_id`, `config_code`, `config_name`, `config_tell`, `config_address`) VALUES (1, '', '', '', '');
INSERT INTO `tbl_sms` (`sms_id`, `sms_user`, `sms_pass`, `sms_api`, `sms_phone`, `sms_sponsor`, `sms_borrower`) VALUES (1, '', '', '', '', '', '');
