<%@ Page Language="C#" Inherits="edoc.edoc.HistoryPage" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>历史版本</title>
</head>
<body>
</body>
</html>
