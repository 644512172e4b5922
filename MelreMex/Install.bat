@echo off
rem Installs the invoice extraction service InvoiceExtractionService (MelreMex.exe) with the .NET Framework's
rem InstallUtil and starts it. JalnoVik runs it beside MelreMex.exe, GallaTix from UpdateBackground\ beneath it.
set service=%~dp0MelreMex.exe
if not exist "%service%" set service=%~dp0..\MelreMex.exe
"%windir%\Microsoft.NET\Framework\v4.0.30319\InstallUtil.exe" "%service%"
net start InvoiceExtractionService
