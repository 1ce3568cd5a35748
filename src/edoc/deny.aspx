<%@ Page Language="C#" Inherits="System.Web.UI.Page" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>无权访问</title>
</head>
<body>
    <h2>无权访问</h2>
    <p>您没有访问此内容的权限。</p>
    <p><a href="javascript:history.back()">返回</a></p>
</body>
</html>
