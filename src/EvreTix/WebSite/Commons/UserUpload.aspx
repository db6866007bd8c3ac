<%@ Page Inherits="EvreTix.WebSite.Commons.UserUpload" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>上传文件</title>
<script type="text/javascript">
// 把上传文件的路径填入打开本页的表单的字段
function DealwithUploadPic(path, field) {
    parent.document.getElementById(field).value = path;
}
function DealwithUploadErrMessage(message) {
    document.getElementById('LblMessage').innerHTML = message;
}
</script>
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
