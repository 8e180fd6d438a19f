/*
 * Declares a factory that builds a Template from an array of parameter templates.
 */
namespace gs.data.msgpack
{
    public interface GenericTemplate
    {
        Template build(Template[] parameters);
    }
}
