<%@ Page Language="C#" Inherits="_Default" %>
<!DOCTYPE html>
<html>
<head><title>Web Console API</title></head>
<body>
    <form id="form1" runat="server">
        <p>Service address: <span id="spanUrl" runat="server"></span></p>
        <p>User name: <span id="spanUserName" runat="server"></span></p>
    </form>
</body>
</html>
