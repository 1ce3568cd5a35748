-- 文档系统数据库结构 (T-SQL)，含初始数据
CREATE TABLE users_users (
    uid int IDENTITY(1,1) PRIMARY KEY,
    username nvarchar(100) NOT NULL,
    password nvarchar(100) NULL,
    displayname nvarchar(100) NULL,
    email nvarchar(200) NULL,
    department nvarchar(100) NULL,
    tel nvarchar(50) NULL,
    staffcode nvarchar(50) NULL,
    status int DEFAULT 0,
    title nvarchar(200) NULL,
    avtor nvarchar(200) NULL,
    intro nvarchar(1000) NULL
)
GO
CREATE TABLE users_roles (
    id int IDENTITY(1,1) PRIMARY KEY,
    rolename nvarchar(100) NOT NULL
)
GO
CREATE TABLE users_usersinroles (
    id int IDENTITY(1,1) PRIMARY KEY,
    uid int NOT NULL,
    rolename nvarchar(100) NOT NULL
)
GO
CREATE TABLE edoc_folder (
    id int IDENTITY(1,1) PRIMARY KEY,
    foldername nvarchar(200) NOT NULL,
    title nvarchar(200) NULL,
    parentid int DEFAULT 0,
    path nvarchar(500) NULL,
    orderid int DEFAULT 0,
    url nvarchar(500) NULL,
    ishide int DEFAULT 0,
    islock int DEFAULT 0,
    note nvarchar(1000) NULL,
    notice nvarchar(10) DEFAULT '0',
    isdelete int DEFAULT 0,
    createdate datetime DEFAULT GETDATE()
)
GO
CREATE TABLE edoc_foldersecurity (
    id int IDENTITY(1,1) PRIMARY KEY,
    treeid int NOT NULL,
    attribute nvarchar(20) NOT NULL,
    name nvarchar(100) NOT NULL,
    sectype nvarchar(50) NULL,
    roletype int DEFAULT 0
)
GO
CREATE TABLE edoc_docs (
    id int IDENTITY(1,1) PRIMARY KEY,
    treeid int NOT NULL,
    filename nvarchar(300) NULL,
    ext nvarchar(50) NULL,
    length int DEFAULT 0,
    contenttype nvarchar(200) NULL,
    size float DEFAULT 0,
    docs image NULL,
    previewdocs image NULL,
    username nvarchar(100) NULL,
    uid int DEFAULT 0,
    createdate datetime DEFAULT GETDATE(),
    isdelete int DEFAULT 0,
    deletedate datetime NULL,
    deleteuser nvarchar(100) NULL,
    click int DEFAULT 0,
    guid nvarchar(100) NULL,
    tag nvarchar(500) NULL,
    note nvarchar(1000) NULL,
    isbigfile int DEFAULT 0,
    bigfilepath nvarchar(500) NULL
)
GO
CREATE TABLE docs_logs (
    id int IDENTITY(1,1) PRIMARY KEY,
    docid int NOT NULL,
    createdate datetime DEFAULT GETDATE(),
    username nvarchar(100) NULL,
    filename nvarchar(300) NULL,
    ext nvarchar(50) NULL,
    length int DEFAULT 0,
    contenttype nvarchar(200) NULL,
    docs image NULL,
    size float DEFAULT 0,
    guid nvarchar(100) NULL,
    uid int DEFAULT 0,
    note nvarchar(1000) NULL,
    isbigfile int DEFAULT 0,
    bigfilepath nvarchar(500) NULL
)
GO
CREATE TABLE tags (
    id int IDENTITY(1,1) PRIMARY KEY,
    tagname nvarchar(100) NOT NULL,
    createdate datetime DEFAULT GETDATE(),
    edocid int NOT NULL
)
GO
CREATE TABLE send_log (
    id int IDENTITY(1,1) PRIMARY KEY,
    senddate datetime DEFAULT GETDATE(),
    sendto nvarchar(max) NULL,
    mailtitle nvarchar(500) NULL,
    mailcontent nvarchar(max) NULL
)
GO
CREATE TABLE helpdesk_lists (
    id int IDENTITY(1,1) PRIMARY KEY,
    proj nvarchar(100) NULL,
    title nvarchar(200) NULL,
    step1name nvarchar(100) NULL,
    step3name nvarchar(100) NULL,
    createdate datetime DEFAULT GETDATE()
)
GO
CREATE TABLE proj_user (
    id int IDENTITY(1,1) PRIMARY KEY,
    projname nvarchar(100) NOT NULL,
    username nvarchar(100) NOT NULL
)
GO
CREATE VIEW v_folder AS
SELECT id, foldername, parentid, path, orderid, isdelete FROM edoc_folder
GO
CREATE FUNCTION dbo.GetChildCount(@id int) RETURNS int
AS
BEGIN
    RETURN (SELECT COUNT(*) FROM edoc_folder WHERE parentid = @id AND isdelete = 0)
END
GO
INSERT INTO users_roles (rolename) VALUES ('Administrators')
INSERT INTO users_roles (rolename) VALUES ('Audit')
INSERT INTO users_roles (rolename) VALUES ('Supporter')
INSERT INTO users_roles (rolename) VALUES ('everyone')
INSERT INTO users_roles (rolename) VALUES ('nowater')
INSERT INTO users_users (username, password, displayname, email, department, tel, staffcode) VALUES ('admin', 'admin123', N'管理员', 'admin@example.com', N'信息部', '1001', 'A001')
INSERT INTO users_users (username, password, displayname, email, department, tel, staffcode) VALUES ('zhangsan', 'user123', N'张三', 'zhangsan@example.com', N'技术部', '1002', 'A002')
INSERT INTO users_usersinroles (uid, rolename) VALUES (1, 'Administrators')
INSERT INTO users_usersinroles (uid, rolename) VALUES (2, 'everyone')
INSERT INTO edoc_folder (foldername, title, parentid, path, orderid, note, notice) VALUES (N'公司文档', N'公司文档', 0, '.1.', 1, '', '1')
INSERT INTO edoc_folder (foldername, title, parentid, path, orderid, note, notice) VALUES (N'技术部', N'技术部', 1, '.1.2.', 1, '', '0')
INSERT INTO edoc_folder (foldername, title, parentid, path, orderid, note, notice) VALUES (N'财务部', N'财务部', 0, '.3.', 2, '', '0')
INSERT INTO edoc_foldersecurity (treeid, attribute, name, sectype, roletype) VALUES (1, 'group', 'everyone', '', 0)
INSERT INTO edoc_foldersecurity (treeid, attribute, name, sectype, roletype) VALUES (2, 'user', 'zhangsan', 'download', 1)
GO
