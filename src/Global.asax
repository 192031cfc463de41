<%@ Application Codebehind="Global.asax.cs" Inherits="Task1API.WebApiApplication" Language="C#" %>
