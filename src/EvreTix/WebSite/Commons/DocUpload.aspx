<%@ Page Inherits="EvreTix.WebSite.Commons.DocUpload" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>上传文件</title>
</head>
<body>
<form id="form1" runat="server">
<asp:FileUpload ID="FupFile" runat="server" />
<asp:RequiredFieldValidator ID="ValFile" runat="server" ControlToValidate="FupFile" ErrorMessage="请选择文件" Display="Dynamic" />
<asp:Button ID="BtnUpload" runat="server" Text="上传" OnClick="BtnUpload_Click" />
<asp:Label ID="LblMessage" runat="server" />
<asp:HiddenField ID="HiddenField1" runat="server" />
</form>
</body>
</html>
