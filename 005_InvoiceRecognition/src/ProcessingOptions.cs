internal sealed class ProcessingOptions
{
    private OutputFormat layout;
    private int mode = 1;
    private bool enabled = true;
    private int retryCount = 3;
    private int maxFileNameLength = 60;

    public ProcessingOptions()
    {
    }

    public int GetMode()
    {
        return mode;
    }

    public void SetMode(int value)
    {
        mode = value;
    }

    public bool GetEnabled()
    {
        return enabled;
    }

    public void SetEnabled(bool value)
    {
        enabled = value;
    }

    public OutputFormat GetLayout()
    {
        return layout;
    }

    public void SetLayout(OutputFormat value)
    {
        layout = value;
    }

    public int GetRetryCount()
    {
        return retryCount;
    }

    public void SetRetryCount(int value)
    {
        retryCount = value;
    }

    public int GetMaxFileNameLength()
    {
        return maxFileNameLength;
    }

    public void SetMaxFileNameLength(int value)
    {
        maxFileNameLength = value;
    }
}
