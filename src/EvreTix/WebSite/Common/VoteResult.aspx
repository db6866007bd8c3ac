<%@ Page Inherits="Common_VoteResult" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>问卷投票结果</title></head>
<body>
<form id="form1" runat="server">
<h2><asp:Literal ID="LitSurveyName" runat="server" /></h2>
<table width="100%">
<asp:Literal ID="ResultHtml" runat="server" />
</table>
</form>
</body>
</html>
