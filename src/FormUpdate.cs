namespace BrasaRio
{
    public partial class FormUpdate : Form
    {
    }
}
