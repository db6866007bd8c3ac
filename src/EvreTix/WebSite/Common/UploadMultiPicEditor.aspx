<%@ Page Inherits="EvreTix.WebSite.Common.UploadMultiPicEditor" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>上传图片</title>
<script type="text/javascript">
// 把上传的图片插入打开本页的编辑器
function setImg(src) {
    var img = '<img src="' + src + '"', width = document.getElementById('TxtWidth').value, height = document.getElementById('TxtHeight').value;
    if (width) img += ' width="' + width + '"';
    if (height) img += ' height="' + height + '"';
    parent.document.execCommand('insertHTML', false, img + ' />');
}
</script>
</head>
<body>
<form id="form1" runat="server">
<asp:FileUpload ID="FupFile1" runat="server" /><br />
<asp:FileUpload ID="FupFile2" runat="server" /><br />
<asp:FileUpload ID="FupFile3" runat="server" /><br />
<asp:FileUpload ID="FupFile4" runat="server" /><br />
<asp:FileUpload ID="FupFile5" runat="server" /><br />
<asp:FileUpload ID="FupFile6" runat="server" /><br />
宽：<asp:TextBox ID="TxtWidth" runat="server" /> 高：<asp:TextBox ID="TxtHeight" runat="server" /><br />
<span id="span1" runat="server"></span>
<asp:Button ID="Button1" runat="server" Text="上传" OnClick="Button1_Click" />
</form>
</body>
</html>
