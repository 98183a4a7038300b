@rem Stand-in for an installer served by the web interface: it installs nothing and exits with 0.
@echo off
echo Installer stand-in %*
exit /b 0
