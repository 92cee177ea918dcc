WScript.Echo "Workflow script ran"
