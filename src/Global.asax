<%@ Application Codebehind="Global.asax.cs" Inherits="Renraro.APIService.Global" Language="C#" %>
