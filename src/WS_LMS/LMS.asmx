<%@ WebService Language="C#" CodeBehind="LMS.asmx.cs" Class="WS_LMS.LMS" %>
