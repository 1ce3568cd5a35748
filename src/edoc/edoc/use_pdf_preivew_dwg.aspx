<%@ Page Language="C#" Inherits="edoc.edoc.use_pdf_preivew_dwg" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>转换为PDF预览</title>
</head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
