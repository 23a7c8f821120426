namespace SolriDor.TableModule
{
}
