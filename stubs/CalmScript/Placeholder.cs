namespace CalmScript { class Placeholder {} }
