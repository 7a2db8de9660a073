<%@ Page Language="C#" AutoEventWireup="true" Inherits="EMR_TeatmentSummaryPrint" EnableViewState="false" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>Treatment Summary</title>
</head>
<body>
    <asp:Literal ID="ltrSummary" runat="server" Mode="PassThrough" />
</body>
</html>
